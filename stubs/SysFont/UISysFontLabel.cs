// Stand-in for SysFont's UISysFontLabel (an NGUI widget drawn with the device's font): keeps its text and font settings.
public class UISysFontLabel : UIWidget {
	public string text = "";
	public int MaxWidthPixels;
	public int MaxHeightPixels;
	public int FontSize;
	public bool IsBold;
}
