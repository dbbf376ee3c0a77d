/*
 * Supplies a floor function that rounds its first argument toward negative infinity. The
 * constructor fills the inherited descriptor fields in the same way as the other function classes.
 */
using System;
using System.Resources;
using Selroro.HtmlToExcel.Excel;


	internal sealed class FloorFunction : FunctionBase
	{
		public FloorFunction (int index)
		{
			// index picks one of seven looked-up names, so it must be 0 to 6. Entries 0, 5 and 6
			// use the same lookup.
			string[]names = new string[]{StringLookup.ain(-2058728399),StringLookup.ain(-2058728389),StringLookup.ain(-2058727991),StringLookup.ain(-2058727976),StringLookup.ain(-2058727955),StringLookup.ain(-2058728399),StringLookup.ain(-2058728399)};
			awr=25;
			aws=StringLookup.ain(-2058728399);
			awt=names[index];
			awu=1;
			awv=1;
			aww='V';
			awx=new char[(int)awv];
			awx[0]='V';
		}

		public override object Evaluate(object[]args)
		{
			double[]values=ArgumentConverter.chy(args);
			double sign=Math.Sign(values[0]);
			double result=Math.Truncate(values[0]);
			// Truncation rounds toward zero, so a negative non-integer needs one more step down.
			// For example, -2.5 truncates to -2, differs from the input and becomes -3. 2.5 gives
			// 2, and -3.0 stays -3.
			if (sign<0d && result!=values[0])
			{
				result--;
			}
			return result;
		}
	}
