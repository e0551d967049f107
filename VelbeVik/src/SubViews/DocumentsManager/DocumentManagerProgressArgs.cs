/*
 * Carries a download's progress as a whole-number percentage and as text already formatted for the
 * bytes received. DownloadProgressChanged hands it to listeners.
 */
using System;

namespace VelbeVik.SubViews.DocumentsManager
{
    public class DocumentManagerProgressArgs
    {
        public DocumentManagerProgressArgs(int percentsRecived, string bytesRecived)
        {
            this.Percents   = percentsRecived;
            this.Bytes      = bytesRecived;
        }

        public Int32 Percents
        {
            get;
            set;
        }

        public String Bytes
        {
            get;
            set;
        }
    }
}
