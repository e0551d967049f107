/*
 * View model members for renaming: a settable Name checked by a replaceable string validation
 * rule, plus commands to save and to go back.
 */
using VelbeVik.Base.EntryValidation;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.FolderFileManagement
{
    public interface IRenameFolderFileViewModel
    {
        DelegateCommand SaveChangesCommand { get; }
        DelegateCommand NavigateBackCommand { get; }
        string Name { get; set; }
        IValidationRule<string> StringValidationRule { get; set; }
    }
}
