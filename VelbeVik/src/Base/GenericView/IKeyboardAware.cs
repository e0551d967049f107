/*
 * Exposes the positions of a view's controls as a sequence of doubles.
 */
using System.Collections.Generic;

namespace VelbeVik.Base.GenericView
{
    public interface IKeyboardAware
    {
        IEnumerable<double> GetControlPositions();
    }
}
