namespace GalnoVik
{
	using System.Windows.Forms;

	using BxPPSLocalization;

	/// <summary>
	/// 종업원 리소스 스트립 클래스입니다.
	/// </summary>
	public partial class GalnoVikEmployeeStrip : GalnoVikResourceStrip
	{
		#region Override Properties
		/// <summary>
		/// 텍스트입니다.
		/// </summary>
		protected override string Caption
		{
			get { return L.Employee; }
		}

		/// <summary>
		/// 스트립 종류를 구합니다.
		/// </summary>
		public override GalnoVikStripType StripType
		{
			get { return GalnoVikStripType.Employee; }
		}

		/// <summary>
		/// 리소스 목록의 개수를 구합니다.
		/// </summary>
		public override int ResourceRecordCount
		{
			// The count always comes from EmployeeRecords, even when rows are read from the sorted
			// list.
			get { return ParentGantt.Data.EmployeeRecords.Count; }
		}

		/// <summary>
		/// 리소스 종류를 구합니다.
		/// </summary>
		public override GalnoVikResourceType ResourceType
		{
			get { return GalnoVikResourceType.Employee; }
		}
		#endregion

		#region Implemented Methods (GalnoVikResourceStrip)
		/// <summary>
		/// 키에 의해서 리소스 레코드를 구합니다.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public override GalnoVikIResourceRecord GetResourceRecordByKey(string key)
		{
			return ParentGantt.Data.EmployeeRecords[key];
		}

		/// <summary>
		/// 인덱스에 의해서 리소스 레코드를 구합니다.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public override GalnoVikIResourceRecord GetResourceRecordByIndex(int index)
		{
			// Input order is used when that mode is set, and also when the sorted list has not
			// been built, so indexing works before sorting.
			if (ParentGantt.Options.ResourceSortMode == GalnoVikOptions.ResourceSortModes.Alphabetically
				|| ParentGantt.Data.EmployeeRecordsOrderedByFirstAllocatedDate == null)
			{
				// index must be below ResourceRecordCount.
				return ParentGantt.Data.EmployeeRecords.Values[index];
			}
			else
			{
				return ParentGantt.Data.EmployeeRecordsOrderedByFirstAllocatedDate[index];
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// 생성자입니다.
		/// </summary>
		public GalnoVikEmployeeStrip()
		{
			InitializeComponent();
		}
		#endregion
	}
}
