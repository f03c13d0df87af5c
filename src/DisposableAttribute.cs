namespace Torrimex.Toolkit.DisposableBase
{
	using System;

	/// <summary>
	/// Attribute used to tag that a member field should be disposed when the class is disposed.
	/// </summary>
	/// <remarks> 
	/// Only handles objects that inherit from IDisposable, IList, or are COM objects.
	/// Collections whose items should be disposed should inherit from IList.
	/// </remarks>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisposableAttribute : Attribute
    {
    }
}
