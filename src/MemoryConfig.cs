/*
 * Loads memory-map ranges from a named settings resource into parallel lists, one entry per range,
 * and tracks the lowest start and highest end offset over all ranges. A range is taken from a key
 * ending in ".startOffset" only when its matching endOffset, description and category keys also
 * exist. Categories are collected in first-seen order. Each category gets one colour, from its
 * "<category>.color" entry or the grey default, and every range then receives its category's
 * colour. IndexMax derives the span from the tracked bounds, so it depends on fromPropertiesFile
 * having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Ralrator
{
    public class MemoryConfig
    {
        /// <summary>
        /// Lowest start and highest end over all loaded ranges; -1 marks that no range has been
        /// seen yet.
        /// </summary>
        int memLowValue;
        int memHighValue;

        /// <summary>
        /// Parallel lists in which index i of each describes the same range.
        /// </summary>
        List<int> startValues;
        List<int> endValues;
        List<string> descriptions;
        List<string> categories;
        List<Color> colors;

        /// <summary>
        /// Used for any category that has no colour entry.
        /// </summary>
        Color defaultColor = Color.Gray;

        /// <summary>
        /// Rebuilds all lists and bounds from scratch, so a repeated call replaces earlier data
        /// instead of adding to it.
        /// </summary>
        public void fromPropertiesFile(string resourceName)
        {
            startValues = new List<int>();
            endValues = new List<int>();
            descriptions = new List<string>();
            categories = new List<string>();
            colors = new List<Color>();

            memLowValue = -1;
            memHighValue = -1;
            PropertyFileReader propertyFileReader = new PropertyFileReader();
            Dictionary<string, string> dict = propertyFileReader.readPropertyResourceFile(resourceName);
            List<string> uniqueCategories = new List<string>();

            string value;
            string toKey;
            string descriptionKey;
            string categoryKey;
            int startValue;
            int endValue;
            string description;
            string category;

            foreach (string key in dict.Keys)
            {
                value = dict[key];
                if (key.EndsWith(".startOffset"))
                {
                    // Sibling keys share the prefix, e.g. "a.startOffset" pairs with
                    // "a.endOffset", "a.description" and "a.category".
                    toKey = key.Replace("startOffset", "endOffset");
                    descriptionKey = key.Replace("startOffset", "description");
                    categoryKey = key.Replace("startOffset", "category");
                    if (dict.ContainsKey(toKey) && dict.ContainsKey(descriptionKey) && dict.ContainsKey(categoryKey))
                    {
                        // Offsets must be decimal integer text; int.Parse throws on anything else.
                        startValue = int.Parse(value);
                        endValue = int.Parse(dict[toKey]);
                        description = dict[descriptionKey];
                        category = dict[categoryKey];

                        // The -1 check lets the first range set each bound whatever its value.
                        if (memLowValue == -1 || startValue < memLowValue)
                        {
                            memLowValue = startValue;
                        }
                        if (memHighValue == -1 || endValue > memHighValue)
                        {
                            memHighValue = endValue;
                        }
                        startValues.Add(startValue);
                        endValues.Add(endValue);
                        descriptions.Add(description);
                        categories.Add(category);

                        if (!uniqueCategories.Contains(category))
                        {
                            uniqueCategories.Add(category);
                        }
                    }

                }
            }

            ColorConverter colorConverter = new ColorConverter();

            List<Color> tempColors = new List<Color>();
            Color newColor;
            string needle;
            string rawColor;

            // Fills tempColors index-aligned with uniqueCategories, one colour per distinct
            // category.
            foreach (string uniqueCategory in uniqueCategories)
            {
                newColor = defaultColor;
                needle = uniqueCategory + ".color";
                if (dict.ContainsKey(needle))
                {
                    rawColor = dict[needle];
                    newColor = (Color)colorConverter.ConvertFromString(rawColor);
                }
                tempColors.Add(newColor);
            }

            int index;
            // Every entry in categories was also added to uniqueCategories, so IndexOf always
            // finds it here.
            for (int i = 0; i < categories.Count; i++)
            {
                index = uniqueCategories.IndexOf(categories[i]);
                colors.Add(tempColors[index]);
            }
        }


        /// <summary>
        /// Number of offsets from the lowest start to the highest end inclusive, e.g. ranges 16–31
        /// and 40–47 give 47 - 16 + 1 = 32. With no ranges loaded both bounds stay -1 and this is
        /// 1.
        /// </summary>
        public int IndexMax
        {
            get
            {
                return (memHighValue - memLowValue) + 1;
            }
        }

    }
}
