/*
 * Declares a callback type that returns a SquidFont for a string name.
 */
using UnityEngine;

namespace Squid
{
	public delegate SquidFont LoadFontDelegate(string name);
}
