/// <summary>
/// Handler on a scene, popup, overlay or widget: fills its view from the data.
/// </summary>
public interface IHandlerBase {
	void DoDataExchange();
}
