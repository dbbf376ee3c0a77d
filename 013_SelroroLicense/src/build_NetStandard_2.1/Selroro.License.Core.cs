/*
 * Works out once whether the assembly holding AppMarker permits partially trusted callers, and
 * IsPartiallyTrusted returns that cached answer. Further down are an empty attribute, a cache
 * entry with private fields, and a count-and-flag holder.
 */
using System;
using System.Reflection;
using System.Security;

internal static class PartialTrustCheck
{
	private static readonly bool partiallyTrusted;
	static PartialTrustCheck()
	{
		// Runs once when the type loads, so each IsPartiallyTrusted call reads a stored value
		// without repeating the reflection.
		partiallyTrusted = DetectPartialTrust();
	}
	private static bool DetectPartialTrust()
	{
		try
		{
			if (Environment.Version.Major < 4)
			{
				return false;
			}
			Assembly ownAssembly = typeof(AppMarker).Assembly;
			Assembly securityAssembly = typeof(SecurityCriticalAttribute).Assembly;
			bool allowsPartialTrust = false;
			foreach (object attribute in ownAssembly.GetCustomAttributes(false))
			{
				if (attribute is AllowPartiallyTrustedCallersAttribute)
				{
					allowsPartialTrust = true;
				}
				else
				{
					Type attributeType = attribute.GetType();
					// A matching attribute from SecurityCriticalAttribute's assembly whose named
					// property holds any byte except 2 forces false, even if the allow attribute
					// appears elsewhere.
					if (attributeType.Assembly == securityAssembly && Strings.hh(-1250814250).Equals(attributeType.FullName, StringComparison.Ordinal) && (byte)attributeType.GetProperty(Strings.hh(-1250814685)).GetValue(attribute, null) != 2)
					{
						return false;
					}
				}
			}
			return allowsPartialTrust;
		}
		catch
		{
			// Any reflection failure, such as a null property value being unboxed, yields false.
			return false;
		}
	}
	public static bool IsPartiallyTrusted()
	{
		return partiallyTrusted;
	}
}

[Reviewed]
internal sealed class MarkerAttribute : Attribute
{
	public MarkerAttribute()
	{
	}
}

internal sealed class CacheEntry : CacheItem
{
	private string text;
	private bool isLoaded;
	private bool isDirty;
	private PageData[] pages;
	private int start = -1;
	private int end = -1;
	public CacheEntry()
	{
	}
}

internal sealed class Tally
{
	private int count;
	private bool flagged;
	public Tally()
	{
	}
	/// <summary>
	/// Count and IsFlagged are each overloaded as a getter and setter pair.
	/// </summary>
	public int Count()
	{
		return count;
	}
	public void Count(int value)
	{
		count = value;
	}
	public bool IsFlagged()
	{
		return flagged;
	}
	public void IsFlagged(bool value)
	{
		flagged = value;
	}
}
