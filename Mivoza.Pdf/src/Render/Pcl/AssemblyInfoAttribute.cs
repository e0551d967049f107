/*
 * An attribute whose constructor takes a string and keeps nothing of it.
 */
using System;
namespace Mivoza.Pdf.Render.Pcl
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
