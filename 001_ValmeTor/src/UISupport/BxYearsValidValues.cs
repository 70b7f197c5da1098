namespace ValmeTor.UISupport
{
	/// <summary>
	/// Liste gültiger Jahre.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Diese Liste wird für Parameter verwendet, die das Jahr einer Planungswoche bestimmen
	/// sollen. Sie wird abhängig von der uns umgebenden Zeit initialisiert.
	/// </para>
	/// </remarks>
	public class BxYearsValidValues : BxLibCore.BxValidValues
	{
		/// <summary>
		/// Selbstreferenz.
		/// </summary>
		/// <remarks>
		/// Die Liste ist ein Singleton.
		/// </remarks>
		protected static BxYearsValidValues mySelf;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <remarks>
		/// Die Liste ist ein Singleton.
		/// </remarks>
		protected BxYearsValidValues()
		{
			// Years are added newest first: the five past years in descending order, then the
			// current year and the next ten in ascending order. In 2024 that gives 2023 down to
			// 2019, then 2024 up to 2034.
			for (int iI = System.DateTime.Now.Year - 1; iI >= System.DateTime.Now.Year - 5; iI--)
				Add(iI, iI.ToString());
			// The year is read anew on every loop test, so a run that crosses New Year can shift
			// the upper bound.
			for (int iI = System.DateTime.Now.Year; iI <= System.DateTime.Now.Year + 10; iI++)
				Add(iI, iI.ToString());
		}

		public static BxYearsValidValues Me {
			get {
				// Lazy creation without a lock, so the list is fixed to the year of first use for
				// the life of the process.
				if (mySelf == null)
					mySelf = new BxYearsValidValues();
				return mySelf;
			}
		}
	}
}
