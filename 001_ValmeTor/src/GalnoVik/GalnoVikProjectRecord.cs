/*
 * A plain holder for a project code and name, both settable.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace GalnoVik {
	public class GalnoVikProjectRecord {
		#region [Property]
		public string Code { get; set; }

		public string Name { get; set; }
		#endregion
	}
}
