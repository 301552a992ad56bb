namespace PriveLio
{
	/// 가격 한 칸. name 은 보여줄 가격(코인 상품은 코인 수), priceID 는 스토어의 상품 ID.
	public class Price
	{
		public string name;
		public string priceID;
	}
}
