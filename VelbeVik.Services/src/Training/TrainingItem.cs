/*
 * SQLite row model for the Trainings table, keyed by ConnectTrainingId, with nullable UTC session
 * start and end times and free-text prerequisites and tags.
 */
using VelbeVik.Services.Base;
using SQLite;
using System;

namespace VelbeVik.Services.Training
{
    [Table("Trainings")]
    public class TrainingItem : IModel<string>
    {
        [PrimaryKey]
        public string ConnectTrainingId { get; set; }

        public string CountryCode { get; set; }

        public string LanguageCode { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DateTime? SessionStartUtc { get; set; }

        public DateTime? SessionEndUtc { get; set; }

        public string Prerequisites { get; set; }

        public string Tags { get; set; }

        /// <summary>
        /// Marked [Ignore], so SQLite does not map this column; the stored key is
        /// ConnectTrainingId, not this IModel Id.
        /// </summary>
        [Ignore]
        public string Id { get; set; }
    }
}
