/*
 * Keeps DriveStack values in last-in-first-out order: FreeEditor pushes one, PrintReference
 * removes and returns the most recent one, and SelectAssistant reports how many are held.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	internal class ActionDictionary
	{
		private System.Collections.Generic.Stack<DriveStack> states;
		internal int SelectAssistant
		{
			get
			{
				return this.states.Count;
			}
		}
		internal ActionDictionary()
		{
			this.states = new System.Collections.Generic.Stack<DriveStack>();
		}
		internal void FreeEditor(DriveStack state)
		{
			this.states.Push(state);
		}
		internal DriveStack PrintReference()
		{
			return this.states.Pop();
		}
	}
}
