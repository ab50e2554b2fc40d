/*
 * Looks up a reader for a given content-type header value.
 */
#region Using Directives

using System.Diagnostics.CodeAnalysis;

#endregion Using Directives

namespace JsonFx
{
	public interface IDataReaderProvider
	{
		#region Methods

		IDataReader Find(string contentTypeHeader);

		#endregion Methods

	}
}
