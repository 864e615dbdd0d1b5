using System.Collections.Generic;
using System.Text;

namespace DalleVia.WebService
{
	public static class WSRequestEncode
	{
		/// <summary>Добавить параметр массива в строку</summary>
		/// <param name="builder">построитель строк</param>
		/// <param name="name">название атрибута</param>
		/// <param name="values">список значений</param>
		public static void AddParametr(StringBuilder builder, string name, IEnumerable<string> values)
		{
			// Null adds nothing; each element repeats the same name.
			if (values == null)
				return;
			foreach (var value in values)
			{
				AddParametr(builder, name, value);
			}
		}

		/// <summary>Добавить параметр в строку</summary>
		/// <param name="builder">построитель строк</param>
		/// <param name="name">название атрибута</param>
		/// <param name="value">значение</param>
		public static void AddParametr(StringBuilder builder, string name, string value)
		{
			// The separator precedes each pair unless the builder is empty, giving a=1&b=2.
			if (builder.Length != 0)
				builder.Append("&");
			// Only the value is URL-encoded; the name is appended as given.
			builder.Append(name);
			builder.Append("=");
			builder.Append(System.Web.HttpUtility.UrlEncode(value));
		}
	}
}
