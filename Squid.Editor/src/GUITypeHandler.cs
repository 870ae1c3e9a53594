#region Includes

#endregion


#region Main
namespace Squid.Editor
{
	/// <summary>
	/// Union this type with a field or property and define a handler to execute before setting the field or property
	/// on an instance. This allows changes to the incoming value that may need to take place, such as transforming
	/// a value into an asset, when a straight up assignment would otherwise fail to be initiated.
	/// </summary>
	/// <typeparam name="T">The type of the incoming variable from the union.</typeparam>
	public delegate T GUITypeHandler<T>(PropertyProxy proxy, T value);
}
#endregion
