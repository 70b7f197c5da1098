/*
 * Holds the warehouse, item code and quantity of one serial or batch number transfer.
 */
using System;

namespace ValmeTor.BxPPSForms
{
	public class SerialBatchNumberTransferData
	{
		public string Warehouse;
		public string ItemCode;
		public Decimal QuantityToTransfer;

		public SerialBatchNumberTransferData( string warehouse, string itemCode, Decimal quantity )
		{
			ItemCode = itemCode;
			Warehouse = warehouse;
			QuantityToTransfer = quantity;
		}
	}
}
