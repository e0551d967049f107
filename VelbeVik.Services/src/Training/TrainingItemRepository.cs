/*
 * Reads training rows either by product, through the TrainingProductMap table, or by full-text
 * search over the trainings FTS table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.Fts;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.Training
{
    public class TrainingItemRepository : Base.Repository.Repository<TrainingItem>
    {
        public TrainingItemRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }


        public IEnumerable<TrainingItem> GetTrainingsByProductCid(string cid)
        {
            // First finds every map row for the Cid, then loads the trainings whose
            // ConnectTrainingId is in that set; for example, map ids A and B produce IN ('A','B').
            // When there are no map rows, an empty sequence is returned and the second query does
            // not run.
            var models = AsyncConnection.GetConnection().Query<TrainingProductMap>($"SELECT * FROM {nameof(TrainingProductMap)} WHERE {nameof(TrainingProductMap.Cid)} = ?", cid);
            return models != null && models.Any()
                ? AsyncConnection.GetConnection().Query<TrainingItem>(
                    $"SELECT * FROM Trainings WHERE {nameof(TrainingItem.ConnectTrainingId)} IN ({string.Join(",", models.Select(t => $"'{t.ConnectTrainingId}'").ToList())})")
                : Enumerable.Empty<TrainingItem>();
        }

        /// <summary>
        /// Full-text search over TrainingsFts, ordered by title; drops untitled rows and sessions
        /// whose start is not after the current UTC time, while undated trainings are kept.
        /// </summary>
        public IEnumerable<TrainingItem> FindTrainingsFullText(string textToSearch)
        {
            // The title and session-date checks run in memory after FtsQuery returns, so the query
            // itself can yield more rows than are kept.
            return AsyncConnection.GetConnection().FtsQuery<TrainingsFts, TrainingItem, string>(textToSearch, true, " ORDER BY et.Title")
                .Where(e => !string.IsNullOrEmpty(e.Title) && (!e.SessionStartUtc.HasValue || e.SessionStartUtc > DateTime.UtcNow))
                .ToList()
                .ToList();
        }
    }
}
