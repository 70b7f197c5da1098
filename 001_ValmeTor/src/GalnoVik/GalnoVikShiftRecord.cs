/*
 * Stores one shift's code, state, time range and operation ID, or, through the second constructor,
 * an unlimited group of sub-shift orders with parallel arrays of order numbers, operation IDs,
 * states and start and end times. For that group the constructor also gives each sub-shift a
 * display row, putting sub-shifts whose times do not overlap on a shared row, and keeps the row
 * count. Values are set only in the constructors and read through getter-only properties.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace GalnoVik {
	public class GalnoVikShiftRecord {
		#region [맴버필드]
		protected string myCode; // 코드

		protected GalnoVikShiftState myState; // 교대조의 상태

		protected DateTime myBeginDateTime; // 교대조의 시작 시각

		protected DateTime myEndDateTime; // 교대조의 종료 시각

		protected string myOperationID; // ID

		protected string[] myOperationIDs; // 가동시간 ID

		protected Int32[] myProdOrderDocNums; // 생산지시 문서번호

		protected GalnoVikShiftState[] myStates; // 하위교대조의 상태

		protected bool myIsUnlimited; // 가동 불능 여부

		protected DateTime[] myTimeFroms; // 하위교대조의 시작 시각

		protected DateTime[] myTimeTos; // 하위교대조의 종료 시각

		// 가동 불능 서브교대조 ID 및 그 배치 순서 인덱스 Dictionary  {서브교대조인덱스, 배치 순서 인덱스}
		protected Dictionary<int, int> myArrangedUnlimitedSubShifts;

		protected int myUnlimitedShiftRowCount; // 배치 순서 인덱스의 최대값
		#endregion

		#region [Property]
		public string Code => myCode;

		public GalnoVikShiftState State => myState;

		public DateTime BeginDateTime => myBeginDateTime;

		public DateTime EndDateTime => myEndDateTime;

		public string OperationID => myOperationID;

		public string[] OperationIDs => myOperationIDs;

		public Int32[] ProdOrderDocNums => myProdOrderDocNums;

		public GalnoVikShiftState[] States => myStates;

		public bool IsUnlimited => myIsUnlimited;

		public DateTime[] TimeFroms => myTimeFroms;

		public DateTime[] TimeTos => myTimeTos;

		public Dictionary<int, int> ArrangedUnlimitedSubShifts => myArrangedUnlimitedSubShifts;

		public int UnlimitedShiftRowCount => myUnlimitedShiftRowCount;
		#endregion

		/// <summary>
		/// Sets only the single-shift fields, so the array fields and the dictionary stay null and
		/// IsUnlimited stays false.
		/// </summary>
		public GalnoVikShiftRecord(
			string code,
			GalnoVikShiftState state,
			DateTime beginDateTime,
			DateTime endDateTime,
			string operationID
		) {
			myCode = code;
			myState = state;
			myBeginDateTime = beginDateTime;
			myEndDateTime = endDateTime;
			myOperationID = operationID;
		}

		/// <summary>
		/// 가동불능 작업지시 따로 처리
		/// </summary>
		public GalnoVikShiftRecord(
			string code,
			GalnoVikShiftState state,
			DateTime beginDateTime,
			DateTime endDateTime,
			Int32[] prodOrderDocNums,
			string[] operationIDs,
			GalnoVikShiftState[] states,
			DateTime[] timeFroms,
			DateTime[] timeTos
		) {
			myIsUnlimited = true;
			myCode = code;
			myState = state;
			myBeginDateTime = beginDateTime;
			myEndDateTime = endDateTime;
			myOperationIDs = operationIDs;
			myProdOrderDocNums = prodOrderDocNums;
			myStates = states;
			myTimeFroms = timeFroms;
			myTimeTos = timeTos;
			myArrangedUnlimitedSubShifts = new Dictionary<int, int>();

			// 가동불능 작업지시의 시간표시 순서 체계적 정렬
			List<DateTime> timeLefts = new List<DateTime>();
			// Each sub-shift, in array order, goes to the first row whose last end time is at or
			// before its start, or else to a new row; for example 8-10, 9-11 and 10-12 get rows 0,
			// 1 and 0, with a count of 2.
			for (Int32 i = 0; i < operationIDs.Length; i++) {
				Int32 arrangedIndex = 0;
				bool isProperArrangedIndex = false;
				foreach (DateTime timeTo in timeLefts) {
					// timeFroms and timeTos are read with the operationIDs index, so they must be
					// at least as long as operationIDs.
					if (timeTo <= timeFroms[i]) {
						isProperArrangedIndex = true;
						break;
					} else {
						arrangedIndex += 1;
						continue;
					}
				}

				if (!isProperArrangedIndex) {
					arrangedIndex = timeLefts.Count;
					timeLefts.Add(timeTos[i]);
				} else {
					// The reused row now ends at this sub-shift's end time.
					timeLefts[arrangedIndex] = timeTos[i];
				}

				myArrangedUnlimitedSubShifts.Add(i, arrangedIndex);
			}
			myUnlimitedShiftRowCount = timeLefts.Count;
		}
	}
}
