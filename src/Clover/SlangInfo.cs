/*
 * Keeps a list of forbidden words and checks text against it. Words come from a text file or from
 * a dictionary of strings and are grouped by the hash code of their first character. A lookup then
 * only scans the words that could start with the character being examined. One FindSlang overload
 * only reports whether any word occurs. The other also records the start and end index of every
 * match. Both loaders append to the existing groups, so loading the same word twice stores it
 * twice.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Melsanor;

namespace Clover
{
    public class SlangInfo
    {
        /// <summary>
        /// Key is the hash code of a word's first character; the value lists the words in load
        /// order.
        /// </summary>
        private Dictionary<int, List<string>> _slangs;

        public SlangInfo()
        {
            _slangs = new Dictionary<int, List<string>>();
        }

        public bool LoadSlangs(string filePath)
        {
            // Words are separated by line breaks, commas and spaces, so one line may hold several
            // words and no stored word contains a space or comma.
            char[] sep = new char[]{'\n', '\r', ',', ' '};

            using (FileStream fs = File.OpenRead(filePath))
            {
                if (fs != null && fs.CanRead)
                {
                    // Reads as UTF-8 with byte-order-mark detection enabled and a 2048-character
                    // buffer.
                    using (StreamReader sr = new StreamReader(fs, Encoding.UTF8, true, 2048))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            string[] slangs = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < slangs.Length; i++)
                            {
                                if (slangs[i].Length > 0)
                                {
                                    int key = slangs[i][0].GetHashCode();
                                    if (!_slangs.ContainsKey(key)) _slangs.Add(key, new List<string>());
                                    _slangs[key].Add(slangs[i]);
                                }
                            }
                        }
                        // Returns true once the whole file has been read, even when it held no
                        // words.
                        return true;
                    }                    
                }
            }
            return false;
        }

        /// <summary>
        /// Only the dictionary values are used and the keys are ignored; the result is true only if
        /// at least one non-empty string was added, so an empty dictionary gives false.
        /// </summary>
        public bool LoadSlangs(Dictionary<uint, string> forbiddenStrings)
        {
            bool ret = false;

            foreach (KeyValuePair<uint, string> item in forbiddenStrings)
            {
                if (item.Value.Length > 0)
                {
                    int key = item.Value[0].GetHashCode();
                    if (!_slangs.ContainsKey(key)) _slangs.Add(key, new List<string>());
                    _slangs[key].Add(item.Value);
                    ret = true;
                }                
            }
            return ret;
        }

        /// <summary>
        /// For each character of word that has a group, checks whether any word in that group
        /// occurs anywhere in word. For example, with "ab" stored, "xab" finds the 'a' group at
        /// index 1 and Contains succeeds, so the result is true. An empty word gives false.
        /// </summary>
        public bool FindSlang(string word)
        {
            if (_slangs != null)
            {
                for (int i = 0; i < word.Length; i++)
                {
                    int key = word[i].GetHashCode();
                    if (_slangs.ContainsKey(key))
                    {
                        foreach(string slang in _slangs[key])
                        {
                            if (word.Contains(slang)) return true;
                        }
                    }
                }                
            }
            return false;
        }

        /// <summary>
        /// posSlangs is reused: entries are overwritten from index 0, and a new entry is added only
        /// when the list is too short. Entries past cntFilter can therefore be left over from an
        /// earlier call. cntFilter is written only when a match is found; otherwise it keeps its
        /// old value and the method returns false.
        /// </summary>
        public bool FindSlang(string word, ref List<Pair<int, int>> posSlangs, ref int cntFilter)
        {
            int i, pos, lastCovered, key;
            int cnt = 0;
            if (_slangs != null)
            {
                for (i = 0; i < word.Length; i++)
                {
                    key = word[i].GetHashCode();
                    if (_slangs.ContainsKey(key))
                    {
                        int startPos;
                        bool bFilter = false;
                        startPos = cnt; 
                        
                        foreach (string slang in _slangs[key])
                        {
                            // IndexOf searching from i and returning exactly i means the word
                            // starts at i; the comparison is ordinal and so case-sensitive. Each
                            // pair stores the start index and the index one past the end.
                            if (slang.Length > 0 && word.IndexOf(slang, i, StringComparison.Ordinal) == i)
                            {
                                if(cnt >= posSlangs.Count) posSlangs.Add(new Pair<int, int>());
                                posSlangs[cnt].First = i;
                                posSlangs[cnt++].Second = i + slang.Length;
                                bFilter = true;
                            }
                        }
                        if (bFilter)
                        {
                            lastCovered = 0;
                            for (pos = startPos; pos < cnt; pos++)
                            {
                                // lastCovered is the last index covered by the longest match starting
                                // at i. Matches "ab" and "abcd" at index 3 give Seconds 5 and 7, so
                                // lastCovered is 6 and the loop's increment resumes at 7, skipping
                                // matches that start inside.
                                lastCovered = Math.Max(lastCovered, posSlangs[pos].Second - 1);
                            }

                            i = lastCovered;
                        }
                    }
                }
            }

            if (cnt > 0)
            {
                cntFilter = cnt;
                return true;
            }
            return false;
        }
    }
}
