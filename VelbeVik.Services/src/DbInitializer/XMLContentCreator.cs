/*
 * Rewrites the Content column of older content rows into the XML item form that ContentItem
 * parses. ReadContent joins each row of types 1, 2, 4 and 8 that does not yet start with an item
 * element to its feature rows. Execute groups those flat rows back into one record per item with
 * feature and benefit lists, builds the XML in CreateXmlContent and writes it with
 * UpdateContentItem in its own transaction. Disposing the creator disposes the unit of work it was
 * given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Base.UnitOfWork;
using SQLite;

namespace VelbeVik.Services.DbInitializer
{
    public class XmlContentCreator : IDisposable
    {
        private readonly IUnitOfWork _unitOfWork;

        public XmlContentCreator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task Execute()
        {
            // All flat rows of one key share the same description and links, so each key becomes
            // one group. The left join gives a null FeatureContent for items without features, and
            // the filters drop it, leaving empty lists. Example: two feature rows plus one benefit
            // row give two Features and one Benefits entry.
            var contents = ReadContent().GroupBy(
                                            x => new { x.Key, x.Type, x.Description, x.Link1, x.Link2 },
                                            x => new { x.IsBenefit, x.FeatureContent },
                                            (key, g) => new ContentItemData
                                            {
                                                Key = key.Key,
                                                Description = key.Description,
                                                Type = key.Type,
                                                Features = g.Where(x => x.FeatureContent != null && !x.IsBenefit).Select(x => x.FeatureContent),
                                                Benefits = g.Where(x => x.FeatureContent != null && x.IsBenefit).Select(x => x.FeatureContent),
                                                WebLinks = new[] { key.Link1, key.Link2 },
                                            });

            foreach (var contentItem in contents)
            {
                var content = CreateXmlContent(contentItem);
                await UpdateContentItem(contentItem.Key, content);
            }
        }

        private IEnumerable<ContentItemFlat> ReadContent()
        {
            // The ordering puts features before benefits, each in its stored order, and GroupBy
            // keeps that order. The prefix test skips rows that already begin with an item
            // element, so running again does not convert them twice.
            const string query = @"select c.[Key]
                        ,c.[Type]
                        ,c.Content as Description
                        ,c.Link1
                        ,c.Link2
                        ,f.[Benefit] as IsBenefit
                        ,f.Content as FeatureContent
                        from[Contents] c
                        left join features f on f.ContentKey=c.[Key]
                        where Type in (1,2,4,8) and substr(c.Content,1,11)!='<item Type='
                        order by c.Key, f.Benefit, f.[order]";

            return _unitOfWork.AsyncConnection.GetConnection().Query<ContentItemFlat>(query);
        }

        private static string CreateXmlContent(ContentItemData contentItem)
        {
            var doc = new XDocument();
            // Type is written as its enum name, which TryUpdateContentType can map back.
            var itemXmlElement = new XElement("item", new XAttribute("Type", contentItem.Type.ToString()));
            doc.Add(itemXmlElement);

            itemXmlElement.Add(new XElement("Description", contentItem.Description));
            itemXmlElement.Add(new XElement("Features",
                            from c in contentItem.Features
                            select new XElement("Feature", c)));
            itemXmlElement.Add(new XElement("Benefits",
                            from c in contentItem.Benefits
                            select new XElement("Benefit", c)));
            // Both links are always written. A null link becomes an empty Weblink element.
            itemXmlElement.Add(new XElement("Weblinks",
                            from c in contentItem.WebLinks
                            select new XElement("Weblink", c)));

            // XDocument.ToString leaves out the declaration and the formatting, so the result
            // starts with an item element carrying its Type attribute and is skipped on a later
            // run.
            return doc.ToString(SaveOptions.DisableFormatting);
        }

        private async Task UpdateContentItem(string key, string xmlContent)
        {
            var parameters = new object[]
            {
                xmlContent,
                key
            };

            // Each item gets its own write transaction and commit, so items updated before a
            // failure stay updated.
            await _unitOfWork.EnterWriteTransaction();
            await _unitOfWork.AsyncConnection.ExecuteAsync("update [Contents] set Content=? where [Key]=?", parameters);
            _unitOfWork.Commit();
        }

        public void Dispose()
        {
            _unitOfWork?.Dispose();
        }

        /// <summary>
        /// One row for each content and feature pair. Property names match the query's column
        /// aliases.
        /// </summary>
        private class ContentItemFlat
        {
            public string Key { get; set; }
            public ContentType Type { get; set; }
            public string Description { get; set; }
            public string Link1 { get; set; }
            public string Link2 { get; set; }
            public string FeatureContent { get; set; }
            public bool IsBenefit { get; set; }
        }

        private class ContentItemData
        {
            public string Key { get; set; }
            public ContentType Type { get; set; }
            public string Description { get; set; }
            public IEnumerable<string> Features { get; set; }
            public IEnumerable<string> Benefits { get; set; }
            public IEnumerable<string> WebLinks { get; set; }
        }
    }
}
