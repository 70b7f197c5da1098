/// <summary>
/// Declares an internal class with no fields and only an empty parameterless constructor.
/// </summary>
internal class Statistics
{
	public Statistics()
	{
	}
}
