/*
 * FTS entity for trainings, mapped to the TrainingFts table; the parameterless constructor lets
 * the data layer create instances when it reads rows.
 */
using VelbeVik.Services.Base.Fts;
using SQLite;
namespace VelbeVik.Services.Training
{
    [Table("TrainingFts")]
    public class TrainingsFts : FtsEntityBase<string>
    {
        public TrainingsFts(string sourceId, string content) : base(sourceId, content) { }

        public TrainingsFts()
        {
        }
    }
}
