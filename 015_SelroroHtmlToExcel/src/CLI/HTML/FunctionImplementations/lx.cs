/*
 * Supplies an exponential function. The constructor fills the inherited descriptor fields, and
 * Evaluate converts the arguments to doubles and returns e raised to the first one.
 */
using System;
using System.Resources;
using Selroro.HtmlToExcel.Excel;


  internal sealed class ExpFunction : FunctionBase
	{
		public ExpFunction (int index)
		{
			// index must be 0 to 6, or the array lookup below throws. Only entry 1 differs from
			// the other six looked-up names.
			string[]names = new string[]{StringLookup.ain(-2058728934),StringLookup.ain(-2058728916),StringLookup.ain(-2058728934),StringLookup.ain(-2058728934),StringLookup.ain(-2058728934),StringLookup.ain(-2058728934),StringLookup.ain(-2058728934)};
			awr=21;
			aws=StringLookup.ain(-2058728934);
			awt=names[index];
			awu=1;
			awv=1;
			aww='V';
			awx=new char[(int)awv];
			awx[0]='V';
		}

		public override object Evaluate(object[]args)
		{
			// Only the first converted value is used and any further arguments are ignored.
			// Math.Exp(1) gives 2.718281828…, and large inputs such as 710 give positive infinity.
			return Math.Exp(ArgumentConverter.chy(args)[0]);
		}
	}
