/*
 * Base for the typed filter parameters. It keeps the native interface pointer and asks Module1 for
 * the parameter type.
 */
namespace FilterLibNet
{
	public class FilterParameter
	{
		protected unsafe brarerix.filter.filter_parameter_interface* _baseParam;

		public unsafe FilterParameter(brarerix.filter.filter_parameter_interface* p)
		{
			_baseParam = p;
		}

		public string Name { get; }

		public unsafe ParameterType Type => (ParameterType)Module1.GetFilterParameterType(_baseParam);
	}
}
