namespace BOSimple
{
	/// <summary>
	/// Base interface of the business-object providers.
	/// </summary>
	public interface IBOSimpleProvider
	{
	}

	/// <summary>
	/// Business object handed back to the host by GetBaseObjectByLocation.
	/// </summary>
	public interface IBOObject
	{
	}
}
