/*
 * A serializable message tied to the id of the import action it reports on.
 */
using System;

namespace Selmevex.Core.Framework.Documents
{
	[Serializable]
	public class ImportExportReport
	{
		public int ImportActionId { get; private set; }
		public string Message { get; private set; }

		public ImportExportReport( int importActionId, string message )
		{
			ImportActionId = importActionId;
			Message = message;
		}
	}
}
