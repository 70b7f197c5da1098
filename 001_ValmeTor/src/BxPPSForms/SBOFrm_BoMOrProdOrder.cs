/*
 * Abstract form base holding public state that other code sets and reads: a job time with its
 * target matrix row, a row to refresh, a close flag and an abstract main quantity.
 */
using System;

using BxLib;
using BxLibCore;
using ValmeTor.BxPPSForms;
using ValmeTor.UISupport;
using BxPPSDataSets;
using BxPPSLocalization;
using SAPbouiCOM;


namespace ValmeTor.BxPPSForms
{
	public abstract class SBOFrm_BoMOrProdOrder : BxPPSSBOForm
	{
		#region Constructors
        public SBOFrm_BoMOrProdOrder( BxApplication app, Form form, object instanceParam) : 
				base(app, form, instanceParam)
		{
			
		}
        #endregion

		#region Attributes

        public decimal NewJobTimeToWriteToMatrix = 0.0M;
		/// <summary>
		/// NULL_Int means no row is pending.
		/// </summary>
		public int NewJobTimeToWriteToMatrixRow = BxCoreUtility.NULL_Int;
		public int NewRefreshOperationPictureRow = BxCoreUtility.NULL_Int;
		public bool ShouldBeClosed = false;
		
		#endregion

		public abstract Decimal GetMainQuantity();
	}
}
