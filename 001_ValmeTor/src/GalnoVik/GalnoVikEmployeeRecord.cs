namespace GalnoVik
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 종업원 리소스 클래스입니다.
	/// </summary>
	public class GalnoVikEmployeeRecord : GalnoVikIResourceRecord
	{
		protected string myCode;
		protected string myName;
		protected List<string> myOperations;
		protected Dictionary<string, GalnoVikShiftRecord> myShifts;

		#region Properties
		/// <summary>
		/// 코드를 구합니다.
		/// </summary>
		public string Code
		{
			get { return myCode; }
		}

		/// <summary>
		/// 이름을 구합니다.
		/// </summary>
		public string Name
		{
			get { return myName; }
		}

		/// <summary>
		/// 할당된 작업 목록을 구합니다.
		/// </summary>
		public List<string> Operations
		{
			get { return myOperations; }
		}

		/// <summary>
		/// 근무조 목록을 구합니다.
		/// </summary>
		public Dictionary<string, GalnoVikShiftRecord> Shifts
		{
			get { return myShifts; }
		}

		/// <summary>
		/// 작업자 제약조건 등록 여부를 구합니다.
		/// </summary>
		public bool IsExpanded
		{
			get { return false; }
		}

		/// <summary>
		/// 작업자 무제한 여부를 구합니다.
		/// </summary>
		public bool IsUnlimited
		{
			get { return false; }
		}

		/// <summary>
		/// 할당된 근무조들에 대한 최초 근무 시작 일시를 구합니다.
		/// </summary>
		public DateTime FirstAllocatedBeginDateTime { get; private set; }
		#endregion

		/// <summary>
		/// 생성자입니다.
		/// </summary>
		/// <param name="code"></param>
		/// <param name="name"></param>
		public GalnoVikEmployeeRecord(string code, string name)
		{
			myCode = code;
			myName = name;
			myOperations = new List<string>();
			myShifts = new Dictionary<string, GalnoVikShiftRecord>();
			
			// MaxValue means no worked shift has been seen yet, so any qualifying shift replaces
			// it.
			this.FirstAllocatedBeginDateTime = DateTime.MaxValue;
		}

		/// <summary>
		/// 헤더 문자열을 구합니다.
		/// </summary>
		/// <param name="formatString"></param>
		/// <returns></returns>
		public string GetHeaderString(string formatString)
		{
			// formatString receives the code as {0} and the name as {1}.
			return string.Format(formatString, myCode, myName);
		}

		/// <summary>
		/// 할당된 근무조들에 대한 최초 근무 시작 일시를 검새합니다.
		/// </summary>
		/// <param name="shiftRecord"></param>
		/// <param name="beginDateTime"></param>
		public void TestFirstAllocatedBeginDateTime(GalnoVikShiftRecord shiftRecord, DateTime beginDateTime)
		{
			// Shifts that are ExtraEmpty, Idle or Unavailable are not worked, so they never move
			// the earliest time.
			if (shiftRecord.State != GalnoVikShiftState.ExtraEmpty &&	shiftRecord.State != GalnoVikShiftState.NormalEmpty && shiftRecord.State != GalnoVikShiftState.Unavailable)
			{
				// Keeps the earliest worked begin time at or after beginDateTime, and the value
				// only decreases across calls. With beginDateTime 08:00 and shifts at 07:00, 10:00
				// and 09:00, the result is 09:00.
				if (shiftRecord.BeginDateTime < this.FirstAllocatedBeginDateTime
					   && shiftRecord.BeginDateTime >= beginDateTime)
				{
					this.FirstAllocatedBeginDateTime = shiftRecord.BeginDateTime;
				}
			}
		}
	}
}
