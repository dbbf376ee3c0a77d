/*
 * Declares a two-integer coordinate struct whose sequential layout keeps X before Y in memory.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct Point
{
	public int X;

	public int Y;
}
