/*
 * Links a product Cid to a training's ConnectTrainingId, with both columns indexed so lookups work
 * from either side.
 */
using SQLite;

namespace VelbeVik.Services.Training
{
    [Table(nameof(TrainingProductMap))]
    public class TrainingProductMap
    {
        [PrimaryKey]
        public int Id { get; set; }

        [Indexed]
        public string Cid { get; set; }

        [Indexed]
        public string ConnectTrainingId { get; set; }

        public int SubVersionId { get; set; }

        public string CountryCode { get; set; }

        public string LanguageCode { get; set; }
    }
}
