using System;

namespace DORLAVIO.Threading
{
	/// <summary>
	/// Used to signal that a method is designed to be used internally
	/// and is not meant for external use.
	/// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = true)]
    public sealed class FriendAccessAllowedAttribute : Attribute
    {}
}
