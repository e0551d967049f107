/*
 * Runs the action for a single ToolItem asynchronously.
 */
using VelbeVik.Services.Tools;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.Tools
{
    public interface IToolActionGenerator
    {
        Task RunAction(ToolItem toolItem);
    }
}
