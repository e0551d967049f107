/*
 * Holds one attribute group of a product detail: its name, code, attribute items and a command
 * stored as ShowDocument.
 */
using VelbeVik.Services.Utilities;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductDetailGroupViewItem
    {
        public string GroupName { get; set; }
        public string Code { get; set; }
        public IEnumerable<SubProductDetailAttribViewItem> AttribItems { get; set; }
        public DelegateCommand ShowDocument { get; set; }
    }
}
