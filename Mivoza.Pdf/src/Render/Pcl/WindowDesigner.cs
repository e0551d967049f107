/*
 * A plain holder for two long values and a long array, exposed through properties that store and
 * return them without any checks.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class WindowDesigner
    {
        /// <summary>
        /// Both long fields read 0 and the array reads null until a setter is called.
        /// </summary>
        private long printReference;
        private long reduceConfig;
        private long[] searchControl;
        
        public WindowDesigner()
        {
        }
        
        internal long PrintReference
        {
            get
            {
                return this.printReference;
            }
            
            set
            {
                this.printReference = value;
            }
        }
        
        internal long ReduceConfig
        {
            get
            {
                return this.reduceConfig;
            }
            
            set
            {
                this.reduceConfig = value;
            }
        }
        
        /// <summary>
        /// The getter returns the stored array itself, so a caller that changes its elements
        /// changes what this object holds.
        /// </summary>
        internal long[] SearchControl
        {
            get
            {
                return this.searchControl;
            }
            
            set
            {
                this.searchControl = value;
            }
        }
    }
}
