using System.Windows.Forms;
using Microsoft.Win32;

namespace GalnoVik {
	/// <summary>
	/// Mutable record with no validation: DocNum and DocEntry default to zero, and CardCode and
	/// CardName stay null until set.
	/// </summary>
	public class GalnoVikTopOrderRecord {
		#region [Property]
		/// <summary>
		/// TopOrderDocumentType(MO, PP, SL, PO)
		/// </summary>
		public BxPPSDataSets.BxPPSDataSet.VVOrderTypeEnum DocType { get; set; }

		/// <summary>
		/// DocNum은 문서 번호를 의미
		/// ODO 전용 업무에서는 오더의 문서번호를 의미함.
		/// DocType이 ODO가 아닐 때에는 원본 문서의 번호는 OriginalNum에 입력하고
		/// orodr 테이블의 문서번호를 의미
		/// </summary>
		public int DocNum { get; set; }

		/// <summary>
		/// DocEntry는 문서 EntryKey를 의미
		/// ODO 전용 업무에서는 오더의 문서 EntryKey를 의미함.
		/// DocType이 ODO가 아닐 때에는 원본 문서의 EntryKey는 OriginalKey에 입력하고
		/// orodr 테이블의 문서 EntryKey를 의미
		/// </summary>
		public int DocEntry { get; set; }

		public string CardCode { get; set; }

		public string CardName { get; set; }
		#endregion
	}
}
