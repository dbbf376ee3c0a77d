/*
 * Supplies a lowercase text function. The constructor fills the inherited descriptor fields, and
 * Evaluate lowercases the first argument as a string.
 */
using System;
using System.Resources;
using Selroro.HtmlToExcel.Excel;


	internal sealed class LowerFunction : FunctionBase
	{
		public LowerFunction (int index)
		{
			string[]names = new string[]{StringLookup.ain(-2058727698),StringLookup.ain(-2058727694),StringLookup.ain(-2058727804),StringLookup.ain(-2058727800),StringLookup.ain(-2058727779),StringLookup.ain(-2058727800),StringLookup.ain(-2058727763)};
			awr=112;
			aws=StringLookup.ain(-2058727698);
			awt=names[index];
			awu=1;
			awv=1;
			aww='V';
			awx=new char[(int)awv];
			awx[0]='V';
		}
        public override object Evaluate(object[] args)
        {
            // Convert.ToString turns a null argument into an empty string, and ToLower applies the
            // current culture's casing rules. An empty args array throws.
            return System.Convert.ToString(args[0]).ToLower();
        }
	}
