/*
 * Expands one DRAVEVIO document id into the spellings it may be stored under. Generate returns the
 * id unchanged, then without spaces, then without spaces or slashes, in that order.
 */
using System;

namespace VelbeVik.Services.Document
{
	public static class DravevioDocumentIdVariationGenerator
    {
		public static string[] Generate(string dravevioDocumentId)
		{
			string encodedDravevioDocumentIdOldFormat = EncodeDravevioDocumentIdOldFormat(dravevioDocumentId);
			string encodedDravevioDocumentIdWithoutSpaces = GenerateDravevioDocumentIdWithoutSpaces(dravevioDocumentId);

			// For example "AB 12/3" yields { "AB 12/3", "AB12/3", "AB123" }; entries repeat when
			// the id has no spaces or slashes.
			return new string[] { dravevioDocumentId, encodedDravevioDocumentIdWithoutSpaces, encodedDravevioDocumentIdOldFormat };
		}

		public static string GenerateDravevioDocumentIdWithoutSpaces(string dravevioDocumentId)
		{
			return dravevioDocumentId.Replace(" ", "");
		}

		private static string EncodeDravevioDocumentIdOldFormat(string dravevioDocumentId)
		{
			return dravevioDocumentId?.Replace(" ", "").Replace("/", "");
		}
	}
}
