/*
 * Maps between DocumentCategory values and lowercase category strings, and turns category names
 * into localization keys. One static dictionary, built once and never changed afterwards, serves
 * both ConvertDocumentCategory overloads: the string overload scans its values ignoring case, and
 * the enum overload looks up the key directly. FixCategoryName does not use the dictionary; it
 * removes spaces, renames two categories and pluralizes two more before adding a prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Services.Document
{
	public static class DocumentCategoryNameFixer
	{
		/// <summary>
		/// These lowercase, space-separated values are what the enum overload returns and what the
		/// string overload matches against, ignoring case.
		/// </summary>
		private const string TechnicalSpecification = "technical specification";
		private const string TechnicalPublication = "technical publication";
		private const string Guide = "guide";
		private const string ReleaseNote = "release note";
		private const string ReferenceList = "reference list";
		private const string ProductGuide = "product guide";
		private const string Certificate = "certificate";
		private const string CheckList = "check list";
		private const string Instruction = "instruction";
		private const string Leaflet = "leaflet";
		private const string Manual = "manual";
		private const string Presentation = "presentation";
		private const string Catalogue = "catalogue";
		private const string Brochure = "brochure";
		private const string DataSheet = "data sheet";
		private const string DeclarationOfConformity = "declaration of conformity";
		private const string ReferenceCaseStudy = "reference case study";
		/// <summary>
		/// The index data uses "movie" for the category shown as Videos.
		/// </summary>
		private const string Videos = "movie"; // DravevioLibrary has Videos category in portal, but from IndexData service we get it as Movie
		private const string Drawing = "drawing";
		private const string CadOutlineDrawing = "cad outline drawing";
		private const string Software = "software";
		private const string Information = "information";
		private const string List = "list";
		private const string FAQ = "faq";
		private const string Report = "report";
		private const string Article = "article";
		private const string Guideline = "guideline";
		private const string TenderSpecification = "tender specification";

		/// <summary>
		/// Each value must stay unique, because the reverse lookup takes the first matching entry;
		/// a duplicate would make it return whichever category enumeration reaches first.
		/// </summary>
		static readonly Dictionary<DocumentCategory, string> DocumentCategoryStrings = new Dictionary<DocumentCategory, string>
		{
				{DocumentCategory.TechnicalSpecification, TechnicalSpecification},
				{DocumentCategory.TechnicalPublication, TechnicalPublication},
				{DocumentCategory.Guide,Guide},
				{DocumentCategory.ReleaseNote, ReleaseNote},
				{DocumentCategory.ReferenceList, ReferenceList},
				{DocumentCategory.ProductGuide,ProductGuide},
				{DocumentCategory.Certificate,Certificate},
				{DocumentCategory.CheckList,CheckList},
				{DocumentCategory.Instruction,Instruction},
				{DocumentCategory.Leaflet,Leaflet},
				{DocumentCategory.Manual,Manual},
				{DocumentCategory.Presentation,Presentation},
				{DocumentCategory.Catalogue,Catalogue},
				{DocumentCategory.Brochure,Brochure},
				{DocumentCategory.DataSheet,DataSheet},
				{DocumentCategory.DeclarationOfConformity,DeclarationOfConformity},
				{DocumentCategory.ReferenceCaseStudy,ReferenceCaseStudy},
				{DocumentCategory.Videos,Videos},
				{DocumentCategory.Drawing,Drawing},
				{DocumentCategory.CadOutlineDrawing,CadOutlineDrawing},
				{DocumentCategory.Software,Software},
				{DocumentCategory.Information,Information},
				{DocumentCategory.List,List},
				{DocumentCategory.FAQ,FAQ},
				{DocumentCategory.Report,Report},
				{DocumentCategory.Article,Article},
				{DocumentCategory.Guideline,Guideline},
				{DocumentCategory.TenderSpecification,TenderSpecification }
		};

		/// <summary>
		/// The renames and the plural rule match case-sensitively after spaces are removed, so
		/// "reference case study" becomes "DocumentCategory_referencecasestudy" unchanged; a null
		/// input throws from Replace.
		/// </summary>
		public static string FixCategoryName(string input)
		{
			// Builds a localization key, e.g. "Reference Case Study" becomes
			// "DocumentCategory_CaseStudies" and "Brochure" becomes "DocumentCategory_Brochures".
			var categoryName = input.Replace(" ", "");
			// Necessary parts to localize category names from Xml data file
			if (categoryName == "Movie")
				categoryName = "Videos";
			else if (categoryName == "ReferenceCaseStudy")
				categoryName = "CaseStudies";

			// This runs after the renames, so only these two names get an "s"; for example
			// "Manual" stays "DocumentCategory_Manual".
			if (categoryName == "Brochure" || categoryName == "Catalogue")
				categoryName = categoryName + "s";
			return "DocumentCategory_" + categoryName;
		}

		/// <summary>
		/// There is no trimming, so " guide" matches nothing, and a null kind never equals any
		/// value; "videos" also misses, since only "movie" yields Videos.
		/// </summary>
		public static DocumentCategory ConvertDocumentCategory(string documentKind)
		{
			// The match ignores case; an unknown kind yields the enum's default value, because
			// FirstOrDefault returns an empty pair.
			return DocumentCategoryStrings.FirstOrDefault(x =>
					 string.Equals(x.Value, documentKind, StringComparison.InvariantCultureIgnoreCase)).Key;
		}

		/// <summary>
		/// Every listed category round-trips with the string overload; for example, Videos gives
		/// "movie", which converts back to Videos.
		/// </summary>
		public static string ConvertDocumentCategory(DocumentCategory documentCategory)
		{
			// Categories without an entry give an empty string, never null.
			if (!DocumentCategoryStrings.TryGetValue(documentCategory, out var result))
			{
				return string.Empty;
			}
			return result;
		}
	}
}
