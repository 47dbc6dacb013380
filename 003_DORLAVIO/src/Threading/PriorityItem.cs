namespace DORLAVIO.Threading
{
	/// <summary>
	/// An item of a <see cref="PriorityChain{T}"/>. The chain only names the type and uses no
	/// member of it.
	/// </summary>
	internal class PriorityItem<T>
	{
	}
}
