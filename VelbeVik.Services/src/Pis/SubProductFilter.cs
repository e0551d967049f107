using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct;

namespace VelbeVik.Services.Pis
{
    using SubProductAttributeInfo = DRAVEVIO.DRASALIN.CommunicationModel.Model.PisProducts.SubProduct.AttributeInfo;
    /// <summary>
    /// The search filter of the sub-product list: a key word and the chosen values per attribute
    /// (AttribFilters holds one code/value pair per chosen value).
    /// </summary>
    public class SubProductFilter : Filter
    {
        private readonly List<SubProductAttributeInfo> _attributes = new List<SubProductAttributeInfo>();
        private readonly List<AttributeFilter> _values = new List<AttributeFilter>();

        public SubProductFilter()
        {
            AttribFilters = _values;
        }

        /// <summary>
        /// The attributes that have at least one chosen value, in the order they were first chosen.
        /// </summary>
        public IEnumerable<SubProductAttributeInfo> CurrentlyFilteredAttribs => _attributes.Where(a => HasAttribute(a.Code)).ToList();

        public void AddAttributeValue(SubProductAttributeInfo attribute, string attribVal)
        {
            if (HasAttributeValue(attribute.Code, attribVal))
                return;
            if (_attributes.All(a => a.Code != attribute.Code))
                _attributes.Add(attribute);
            _values.Add(new AttributeFilter { Code = attribute.Code, Value = attribVal });
        }

        public void RemoveAttributeValue(string code, string attribVal)
        {
            _values.RemoveAll(v => v.Code == code && v.Value == attribVal);
            if (!HasAttribute(code))
                _attributes.RemoveAll(a => a.Code == code);
        }

        public bool HasAttribute(string code) => _values.Any(v => v.Code == code);

        public bool HasAttributeValue(string code, string value) => _values.Any(v => v.Code == code && v.Value == value);

        public void ClearAttribItems()
        {
            _values.Clear();
            _attributes.Clear();
        }
    }
}
