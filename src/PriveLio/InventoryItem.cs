namespace PriveLio
{
	/// 지갑에 담기는 아이템. count 가 음수면 무제한.
	public class InventoryItem
	{
		public string id;
		public LocalizedString name = new LocalizedString();
		public LocalizedString description = new LocalizedString();
		public int count;
		public bool consumable;
		public bool hidden;

		/// 설정(PlatformInfo)에 있는 아이템이면 이름, 기본 개수 등을 복사합니다. null 은 설정을 읽을 때만.
		public InventoryItem(string id)
		{
			this.id = id;
			InventoryItem info = id == null ? null : Platform.Info.GetInventoryItemByID(id);
			if (info == null)
				return;
			name = info.name;
			description = info.description;
			count = info.count;
			consumable = info.consumable;
			hidden = info.hidden;
		}

		public bool IsInfinite
		{
			get { return count < 0; }
		}
	}
}
