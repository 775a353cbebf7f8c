/*
 * Attributes that name a filter parameter and, for each kind, carry its default and sometimes its
 * limits: an int range, a float absolute value, a bool switch, or a list whose default is a
 * string. The base attribute holds only the name.
 */
using System;
using System.Runtime.InteropServices;


namespace FilterLibNet
{
	public class FilterParamAttribute : Attribute
	{
		public string Name;

		public FilterParamAttribute(string name)
		{
			Name = name;
		}
	}
	public class FilterParamRangeAttribute : FilterParamAttribute
	{
		public int Minimum;

		public int Maximum;

		public int Default;

		public FilterParamRangeAttribute(string name, int min, int max, int default_)
			: base(name)
		{
			Minimum = min;
			Maximum = max;
			Default = default_;
		}
	}
	public class FilterParamAbsoluteAttribute : FilterParamAttribute
	{
		public float Minimum;

		public float Maximum;

		public float Default;

		public FilterParamAbsoluteAttribute(string name, float min, float max, float default_)
			: base(name)
		{
			Minimum = min;
			Maximum = max;
			Default = default_;
		}
	}
	public class FilterParamSwitchAttribute : FilterParamAttribute
	{
		public bool Default;

		public FilterParamSwitchAttribute(string name, [MarshalAs(UnmanagedType.U1)] bool default_)
			: base(name)
		{
			Default = default_;
		}
	}
	public class FilterParamListAttribute : FilterParamAttribute
	{
		public string Default;

		/// <summary>
		/// The constructor does not set Default, so it stays null unless it is given as a named
		/// argument.
		/// </summary>
		public FilterParamListAttribute(string name)
			: base(name)
		{
		}
	}
}
