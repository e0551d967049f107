/*
 * Turns a TrainingItem into a TrainingViewItem.
 */
using VelbeVik.Services.Training;

namespace VelbeVik.SubViews.Trainings
{
    public interface ITrainingViewItemFactory
    {
        TrainingViewItem CreateTrainingViewItem(TrainingItem trainingItem);
    }
}
