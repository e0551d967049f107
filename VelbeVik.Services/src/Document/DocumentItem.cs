using System;
using System.Diagnostics;
using VelbeVik.Services.Base;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace VelbeVik.Services.Document
{
	/// <summary> Data model class of a document item </summary>
	[DebuggerDisplay( "Title={Title}, Kind={DocumentKind}, Internal={IsInternal}" )]
	[Table( "Documents" )]
	public class DocumentItem : IModel<int>, IInternal, IEvenOddListElement, IListElement, ISelectable
	{
		/// <summary> Gets or sets the document identification number </summary>
		[PrimaryKey]
		public int DocumentId { get; set; }

		/// <summary> Gets or sets the DRAVEVIO document identification code </summary>
		[Indexed]
		[JsonProperty( PropertyName = "adId" )]
		public string DravevioDocumentId { get; set; }

		/// <summary> Gets or sets the DRAVEVIO document revision identifier </summary>
		[Indexed]
		[JsonProperty( PropertyName = "arId" )]
		public string DravevioRevisionId { get; set; }

		/// <summary> Gets or sets the DRAVEVIO document part identification code </summary>
		[JsonProperty( PropertyName = "adpId" )]
		public string DravevioDocumentPartId { get; set; }

		/// <summary> Gets or sets the item's date of last change, UTC date and time </summary>
		[JsonProperty( PropertyName = "cd" )]
		public DateTime ChangedDate { get; set; }

		/// <summary>
		/// Gets the category type of the document.<br/>
		/// </summary>
		public DocumentCategory Category => DocumentCategoryNameFixer.ConvertDocumentCategory( ( DocumentKind ?? string.Empty ).ToLower() );

		/// <summary> Gets or sets the type of the document </summary>
		[JsonProperty( PropertyName = "dc" )]
		public string DocumentKind { get; set; }

		/// <summary> Gets or sets the title of the item </summary>
		public string Title { get; set; }

		/// <summary> Gets or sets the item's title's phonetic transaction of Chinese </summary>
		public string TitlePinyin { get; set; }

		/// <summary> Gets or sets the size of file or folder content, in bytes </summary>
		public long Size { get; set; }

		/// <summary> Gets or sets a value indicating whether the file has been updated </summary>
		public bool IsUpdated { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the file is unavailable in updates service
		/// </summary>
		public bool IsUnavailable { get; set; }

		/// <summary> Gets or sets the file extension </summary>
		public string FileExtension { get; set; }

		/// <summary> Gets or sets the short description of the file </summary>
		public string Summary { get; set; }

		/// <summary> Gets or sets a value indicating whether the item is a favorite </summary>
		public bool Favorite { get; set; }

		/// <summary> Gets or sets a value indicating whether the document is flagged </summary>
		public bool IsFlagged { get; set; }

		/// <summary> Gets a value indicating whether the user's selected language matches the document's </summary>
		public bool IsUserLanguage { get; set; }

		/// <summary>
		/// Gets or sets the language of the object.
		/// </summary>
		public string Language { get; set; }

		/// <summary> Gets or sets an additional description of the file </summary>
		public string Description { get; set; }

		[JsonProperty( PropertyName = "ii" )]
		public bool IsInternal { get; set; }

		[JsonProperty( PropertyName = "bs" )]
		public int? BusinessStream { get; set; }

		public Guid? FolderGuid { get; set; }

		public Guid? ParentGuid { get; set; }

		public Guid? PortfolioGuid { get; set; }

		#region Implementation of IModel

		/// <summary>
		/// Ignored by SQLite, so it is not stored; the stored key is DocumentId.
		/// </summary>
		[Ignore]
		public int Id { get; set; }

		#endregion

		public override string ToString()
		{
			return Title;
		}

		public bool IsReadOnly()
		{
			return true;
		}

		public string GetSubTitle()
		{
			return Language;
		}

		public string GetDisplayName()
		{
			return Title;
		}

		public DocumentItem SelectValue()
		{
			return this;
		}

		/// <summary>
		/// Set for list display only and never stored.
		/// </summary>
		[Ignore]
		public bool IsEven { get; set; }
	}
}
