/*
 * Converts a list of dictionaries into a compact list of lists and back. The first packed row
 * holds the column keys, and each later row holds one record's values in that key order. Levels 1
 * to 3 replace non-numeric columns with indexes into per-column lookup tables, decide per column
 * whether to keep each table, and finally place every kept table in the header right after its
 * key. Best packs at levels 0 to 3 into the shared static _cache and picks the smallest JSON; Pack
 * reads and clears that cache when asked for a level above 3. Unpack expects the packed form as
 * Json.NET reads it back.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelbeVik.Services.Utilities
{
    public class JSONH
    {
        /// <summary>
        /// Holds one packed result per level, indexed by level; every Best call rebuilds it, and
        /// Pack empties it after taking the winner.
        /// </summary>
        private static List<List<List<object>>> _cache;
        /// <summary>
        /// Pairs keys[i] with values[i]. values needs at least as many items as keys, and a
        /// repeated key keeps its last value.
        /// </summary>
        public static Dictionary<string, object> UnpackCreateRow(List<string> keys, List<object> values)
        {
            Dictionary<string, object> output = new Dictionary<string, object>();
            for (int i = 0, il = keys.Count; i < il; i++)
            {
                output[keys[i]] = values[i];
            }
            return output;
        }

        public static int Best(List<Dictionary<string, object>> collection)
        {
            int bestIndex = 0;
            _cache = new List<List<List<object>>>();

            // Compression 4 is dates to unix and drop down values, but unix values
            // turn out to be more costly than the same value repeated over and over
            int compression = 0;
            int smallest = 0;
            // smallest == 0 marks the first pass. A later level wins only when it is strictly
            // smaller, so ties keep the lower level; for example, sizes 120, 90, 90, 95 return 1.
            for (; compression < 4; compression++)
            {
                _cache.Add(Pack(collection, compression));

                var curSize = JsonConvert.SerializeObject(_cache[compression]).Length;
                if (smallest == 0)
                {
                    smallest = curSize;
                }
                else if (curSize < smallest)
                {
                    smallest = curSize;
                    bestIndex = compression;
                }
            }
            return bestIndex;
        }

        public static List<List<object>> Pack(List<Dictionary<string, object>> collection)
        {
            // default compression level
            return Pack(collection, 0);
        }

        public static List<List<object>> Pack(List<Dictionary<string, object>> collection, int compression)
        {
            // compression
            //
            // 0 - Base
            // 1 - Shorten Booleans, dictionary uniques, shorten strings
            // 2 - Object level dictionary, although (1) is still run
            // 3 - Locks the program to a compression level based on the
            //     best compression of all the objects in the collection

            var output = new List<List<object>>();
            var firstValues = new List<object>();

            // 3 - don't iterate over every object in the collection
            // find the best one if we've already tried

            if (compression > 3)
            {
                // find best compression
                int best = Best(collection);
                // Clearing empties only the outer list, so the packed result taken from it stays
                // intact.
                output = _cache[best];
                _cache.Clear();

            } else
            {

                // one row of dictionaries
                var itemKeys = new List<object>();
                // The first record defines the columns. An empty collection throws here, a later
                // record missing one of those keys throws at the indexer, and extra keys in later
                // records are dropped.
                var firstRow = collection[0];
                var collectionCount = collection.Count;
                var firstRowCount = firstRow.Keys.Count;
                output.Add(itemKeys);
                itemKeys.AddRange(firstRow.Keys);

                for (int i = 0; i < collectionCount; i++)
                {
                    var packedRow = collection[i];

                    List<object> packedValues = new List<object>();
                    for (int k = 0; k < firstRowCount; k++)
                    {
                        packedValues.Add(packedRow[(string)itemKeys[k]]);
                    }
                    output.Add(packedValues);
                }

                var outputCount = output.Count;

                if (compression > 0)
                {
                    var firstOutputRow = output[1];

                    for (int k = 0; k < firstRowCount; k++)
                    {
                        // Only the first record's value decides the column's type; strings,
                        // booleans, nulls and any value other than Int32, float or double are put
                        // in a table.
                        if (!(firstOutputRow[k] is Int32) &&
                            !(firstOutputRow[k] is float) &&
                            !(firstOutputRow[k] is double))
                        {
                            List<object> newLookupTable = new List<object>();
                            List<object> tableWrap = new List<object>();
                            tableWrap.Add(itemKeys[k]);
                            tableWrap.Add(newLookupTable);

                            // The header entry becomes [key, table]; later steps test for this
                            // List<object> shape to find the columns that have a table.
                            itemKeys.RemoveAt(k);
                            itemKeys.Insert(k, tableWrap);

                            // Each distinct value gets the next index in order of first
                            // appearance, compared with Equals, so column values "a", "b", "a"
                            // become table ["a","b"] and cells 0, 1, 0.
                            int percent = 1;
                            int index = 0;

                            for (; percent < outputCount; percent++)
                            {
                                var value = output[percent][k];
                                var lookup = newLookupTable.IndexOf(value);
                                if (lookup < 0)
                                {
                                    newLookupTable.Add(value);
                                    output[percent][k] = index++;
                                }
                                else
                                {
                                    output[percent][k] = lookup;
                                }
                            }

                        }
                    }
                }

                if (compression > 2)
                {
                    for (int k = 0; k < firstRowCount; k++)
                    {
                        // This cast runs before the type test; a plain string key gives null.
                        var row = itemKeys[k] as List<object>;
                        if (itemKeys[k] is List<object>)
                        {
                            var objectLookup = new List<object>();
                            var itemKey = (string)row[0];
                            row = (List<object>)row[1];
                            // objectLookup rebuilds each record's original value from its index,
                            // row by row.
                            for (int lookupIndex = 1; lookupIndex < outputCount; lookupIndex++)
                            {
                                var lookupValue = output[lookupIndex][k];
                                firstValues.Add(lookupValue);
                                objectLookup.Add(row[(int)lookupValue]);
                            }

                            //no need to add objectLookup since it
                            //is a subset of firstValues
                            firstValues.AddRange(row);

                            var objectPackSize = JsonConvert.SerializeObject(objectLookup).Length;
                            var dictionaryPackSize = JsonConvert.SerializeObject(outputCount).Length;

                            // When the plain values serialize shorter than the JSON of outputCount
                            // (the packed row count, header included), the column gets its raw
                            // values back and its header returns to the plain key.
                            if (objectPackSize < dictionaryPackSize)
                            {
                                int j = 0;
                                for (int lookupIndex = 1; lookupIndex < outputCount; lookupIndex++)
                                {
                                    output[lookupIndex][k] = objectLookup[j];
                                    j++;
                                }

                                itemKeys[k] = itemKey;
                            }
                        }

                    }


                } else if (compression > 1)


                {
                    // allow objects to be returned for big dictionaries

                    // columns with more distinct values than half of the rows
                    // will be defined as objects
                    collectionCount = (int)(collectionCount - Math.Floor((double)(collectionCount / 2)));

                for (int k = 0; k < firstRowCount; k++)
                {
                    var row = itemKeys[k] as List<object>;
                        if (itemKeys[k] is List<object>)
                        {
                            var itemKey = (string)row[0];
                            row = (List<object>)row[1];
                            // A table with more distinct values than that threshold is dropped:
                            // with 5 records, 4 distinct values bring back the raw cells, while 3
                            // keep the indexes.
                            if (collectionCount < row.Count)
                            {
                                for (int lookupIndex = 1; lookupIndex < outputCount; lookupIndex++)
                                {
                                    var subKeyIndex = output[lookupIndex][k];
                                    output[lookupIndex][k] = row[(int)subKeyIndex];
                                }
                                itemKeys[k] = itemKey;
                            }
                        }
                    }
                }

                // split the tables

                if (compression > 0)
                {
                    // Each remaining [key, table] entry is split into the key followed by the
                    // table as the next header element. The count and k are raised to step over
                    // the inserted table, so ["id",["name",["a","b"]]] becomes
                    // ["id","name",["a","b"]].
                    for (int k = 0; k < firstRowCount; k++)
                    {
                        if (itemKeys[k] is List<object>)
                        {
                            var row = (List<object>)itemKeys[k];
                            var itemKey = (string)row[0];
                            itemKeys[k] = itemKey;
                            itemKeys.Insert(k + 1, row[1]);
                            firstRowCount++;
                            k++;
                        }
                    }
                }

            }

            return output;
        }

        /// <summary>
        /// Reverses the split header. A key followed by a JArray marks a column with a table, whose
        /// cells are Int64 indexes as Json.NET yields when reading into List&lt;object&gt;. Each
        /// such cell is replaced by the table's JToken at that index.
        /// </summary>
        public static List<Dictionary<string, object>> Unpack(List<List<object>> collection)
        {
            List<Dictionary<string, object>> output = new List<Dictionary<string, object>>();

            // fieldCount includes the header, so data rows run from 1 to fieldCount - 1.
            var fieldCount = collection.Count;
            var itemKeys = collection[0];
            var itemKeysCount = itemKeys.Count;
            List<string> keys = new List<string>();

            int i = 0, column = 0;
            for (int il = itemKeysCount; i < il; i++)
            {
                // rebuild nested keys
                keys.Add((string)itemKeys[i]);
                int nextIndex = i + 1;
                if (nextIndex < il && itemKeys[nextIndex] is JArray)
                {
                    var table = (JArray)itemKeys[nextIndex];
                    // Skipping the table means column counts keys only, so header
                    // ["id","name",["a","b"]] maps row [7, 1] to id 7 and name "b".
                    i++;
                    // iterate over the remaining data
                    for (int k = 1; k < fieldCount; k++)
                    {
                        List<object> row = collection[k];
                        var val = row[column];
                        var index = (int)((Int64)val);
                        row[column] = table[index];
                    }
                }
                column++;
            }

            for (int k = 1; k < fieldCount; k++)
            {
                output.Add(UnpackCreateRow(keys, collection[k]));
            }

            return output;
        }
    }
}
