/*
 * Selects a writer by file extension or by accept and content-type headers, with a default writer
 * available.
 */
#region Using Directives

using System.Diagnostics.CodeAnalysis;

#endregion Using Directives

namespace JsonFx
{
	public interface IDataWriterProvider
	{
		#region Properties

		IDataWriter DefaultDataWriter
		{
			get;
		}

		#endregion Properties

		#region Methods

		IDataWriter Find(string extension);

		IDataWriter Find(string acceptHeader, string contentTypeHeader);

		#endregion Methods

	}
}
