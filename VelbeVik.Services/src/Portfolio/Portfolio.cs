/*
 * Maps a row of the SQLite table Portfolios, whose integer Id is assigned by the database on
 * insert. For selection lists it shows Name and gives Id as the selected value.
 */
using System;
using VelbeVik.Services.Base;
using SQLite;

namespace VelbeVik.Services.Portfolio
{
    [Table("Portfolios")]
    public class Portfolio : IModel<int>, ISelectable<int>, ISelectable
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Headline { get; set; }

        public int? UserId { get; set; }

        public bool IsPredefined { get; set; }

        public string Gid { get; set; }

        public string GetDisplayName()
        {
            return Name;
        }

        /// <summary>
        /// Computed from Name and marked Ignore, so it is not stored as a column. It is true only
        /// when Name equals KeyDocuments exactly, including case.
        /// </summary>
        [Ignore]
        public bool IsReadOnly
        {
            get
            {
                return Name == "KeyDocuments";
            }
        }

        public int DirtyFlag { get; set; }

        public int VersionNumber { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsHidden { get; set; }

        public int AccessLevel { get; set; }

        /// <summary>
        /// Date created.
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Date modified.
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        public int SelectValue()
        {
            return Id;
        }
    }
}
