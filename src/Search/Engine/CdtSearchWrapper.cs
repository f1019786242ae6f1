using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;

using LuceneDirectory = Lucene.Net.Store.Directory;

namespace SyriFen.Search.Engine
{
    /// <summary>
    /// Runs the index and search work of one job against the indexes on disk; the job thread owns
    /// it and calls cleanup when the job ends.
    /// </summary>
    /// <remarks>
    /// An index is a folder (IIndexParameters.Location). A document is either the next document of
    /// a data source or, for indexes that name file filters, a file in one of the folders (a
    /// folder ending in "&lt;+&gt;" is crawled with its subfolders). Field data comes as pairs
    /// "name\0value\0...\0"; a name starting with '*' is searchable by its name only, any other
    /// field also counts as document text. Every field is stored, so a hit can hand its "Info"
    /// field back to the data source.
    /// </remarks>
    internal class CdtSearchWrapper
    {
        private const string DocNameField = "docname";
        private const string DisplayNameField = "displayname";
        private const string ModifiedField = "modified";
        private const string CreatedField = "created";
        private const string ContentsField = "contents";
        private const string InfoField = "info";

        private const string RecursiveDirective = "<+>";
        private const string DisabledFilterPrefix = "no-";

        /// <summary>
        /// A word is a run of letters and digits; hyphenated runs also give the joined word, so
        /// "123-4567" is found as "123", "4567" and "1234567".
        /// </summary>
        private static readonly Regex WordRegex = new Regex(@"[\p{L}\p{N}]+(?:-[\p{L}\p{N}]+)*", RegexOptions.Compiled);
        private static readonly Regex QueryWordRegex = new Regex(@"[\p{L}\p{N}*?]+", RegexOptions.Compiled);
        private static readonly Regex QueryTokenRegex = new Regex(@"\s*(?:(?<open>\()|(?<close>\))|""(?<phrase>[^""]*)""?|(?<word>(?:\\.|[^\s()""])+))", RegexOptions.Compiled);
        private static readonly Regex TagRegex = new Regex(@"<[^>]*>", RegexOptions.Compiled);
        private static readonly Regex RtfControlRegex = new Regex(@"\\'[0-9a-fA-F]{2}|\\[a-zA-Z]+-?\d* ?|\\.|[{}]", RegexOptions.Compiled);
        private static readonly Regex PdfStreamRegex = new Regex(@"stream\r?\n", RegexOptions.Compiled);
        private static readonly Regex PdfStringRegex = new Regex(@"\((?<s>(?:\\.|[^\\)])*)\)\s*(?:Tj|'|"")|\[(?<a>[^\]]*)\]\s*TJ", RegexOptions.Compiled);

        private DtsSearchEngine isd;
        private JobBase job;
        private IndexWriter writer = null;
        private IndexReader reader = null;

        public CdtSearchWrapper(DtsSearchEngine isd, JobBase job)
        {
            this.isd = isd;
            this.job = job;
        }

        #region Indexing

        /// <summary>
        /// Builds the index at p.Location anew from its documents. The old index stays in place
        /// until the new one is complete; a cancelled or failed run leaves it untouched.
        /// </summary>
        public IndexingCompletionCode IndexFolders(IIndexParameters p)
        {
            LuceneDirectory dir = FSDirectory.Open(new DirectoryInfo(p.Location));
            IndexWriterConfig config = new IndexWriterConfig(DtsSearchInterface.Version, DtsSearchInterface.Analyzer);
            config.OpenMode = OpenMode.CREATE;
            writer = new IndexWriter(dir, config);

            IndexingCompletionCode retVal = (p.Filters != null) ? IndexFiles(p) : IndexDataSource(p);

            if (retVal == IndexingCompletionCode.Finish)
            {
                writer.Commit();
                writer.Dispose();
            }
            else
            {
                writer.Rollback();
            }
            writer = null;
            return retVal;
        }

        private IndexingCompletionCode IndexDataSource(IIndexParameters p)
        {
            IDataSource ds = CreateDataSource(p);

            bool ok = ds.AllowConcurrentAccess ? ds.Init(p.Folders) : ds.InitSTA(p.Folders);
            if (!ok)
                return IndexingCompletionCode.Error;

            try
            {
                job.ReportProgress(0);
                if (ds.Rewind() != 0)
                    return IndexingCompletionCode.Error;

                while (ds.GetNextDoc() == 0)
                {
                    if (job.isCancelled())
                        return IndexingCompletionCode.Abort;

                    if (ds.DocName == null || ds.DocName.Length == 0)
                        continue;

                    AddDocument(ds.DocName, ds.DocDisplayName, ds.DocModifiedDate, ds.DocCreatedDate,
                        ds.DocText, ds.DocFields);
                }
                job.ReportProgress(100);
                return IndexingCompletionCode.Finish;
            }
            finally
            {
                ds.Close();
            }
        }

        /// <summary>
        /// Crawls the folders for files whose extension is one of the enabled filters; the
        /// document name is the full path of the file.
        /// </summary>
        private IndexingCompletionCode IndexFiles(IIndexParameters p)
        {
            Hashtable extensions = new Hashtable();
            foreach (string filter in p.Filters)
            {
                if (filter != null && !filter.StartsWith(DisabledFilterPrefix))
                    extensions[filter.TrimStart('*', '.').ToLower()] = filter;
            }

            ArrayList files = new ArrayList();
            if (p.Folders != null)
            {
                foreach (string folder in p.Folders)
                {
                    bool recursive = folder.EndsWith(RecursiveDirective);
                    string path = recursive ? folder.Substring(0, folder.Length - RecursiveDirective.Length) : folder;
                    CollectFiles(path, recursive, extensions, files);
                    if (job.isCancelled())
                        return IndexingCompletionCode.Abort;
                }
            }

            job.ReportProgress(0);
            for (int i = 0; i < files.Count; i++)
            {
                if (job.isCancelled())
                    return IndexingCompletionCode.Abort;

                FileInfo file = (FileInfo)files[i];
                string text;
                try
                {
                    text = ExtractText(file.FullName, file.Extension.TrimStart('.').ToLower());
                }
                catch (Exception)
                {
                    // A file that cannot be read is indexed by its name only.
                    text = null;
                }
                AddDocument(file.FullName, file.Name, file.LastWriteTime, file.CreationTime, text, null);
                job.ReportProgress((i + 1) * 100 / files.Count);
            }
            job.ReportProgress(100);
            return IndexingCompletionCode.Finish;
        }

        private void CollectFiles(string folder, bool recursive, Hashtable extensions, ArrayList files)
        {
            DirectoryInfo dir = new DirectoryInfo(folder);
            if (!dir.Exists || job.isCancelled())
                return;

            try
            {
                foreach (FileInfo file in dir.GetFiles())
                {
                    if (extensions.ContainsKey(file.Extension.TrimStart('.').ToLower()))
                        files.Add(file);
                }
                if (recursive)
                {
                    foreach (DirectoryInfo sub in dir.GetDirectories())
                        CollectFiles(sub.FullName, true, extensions, files);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Folders the user may not read are left out.
            }
        }

        private void AddDocument(string name, string displayName, DateTime modified, DateTime created,
            string text, string fields)
        {
            Document doc = new Document();
            doc.Add(new StringField(DocNameField, name, Field.Store.YES));
            doc.Add(new StoredField(DisplayNameField, displayName == null ? "" : displayName));
            doc.Add(new StoredField(ModifiedField, modified.Ticks));
            doc.Add(new StoredField(CreatedField, created.Ticks));

            StringBuilder contents = new StringBuilder();
            contents.Append(text);

            if (fields != null)
            {
                string[] parts = fields.Split('\0');
                for (int i = 0; i + 1 < parts.Length && parts[i].Length > 0; i += 2)
                {
                    string fieldName = parts[i].TrimStart('*').ToLower();
                    string value = parts[i + 1];
                    if (fieldName.Length == 0 || fieldName == DocNameField || fieldName == ContentsField)
                        continue;

                    doc.Add(new TextField(fieldName, Words(value), Field.Store.NO));
                    doc.Add(new StoredField(fieldName, value));
                    if (!parts[i].StartsWith("*"))
                    {
                        contents.Append('\n');
                        contents.Append(value);
                    }
                }
            }
            doc.Add(new TextField(ContentsField, Words(contents.ToString()), Field.Store.NO));

            writer.UpdateDocument(new Term(DocNameField, name), doc);
        }

        /// <summary>
        /// The lower-cased words of a text, separated by spaces; the joined forms of hyphenated
        /// words follow all the others so that phrases keep their word positions.
        /// </summary>
        private static string Words(string text)
        {
            StringBuilder words = new StringBuilder();
            StringBuilder joined = new StringBuilder();
            if (text != null)
            {
                foreach (Match m in WordRegex.Matches(text.ToLower()))
                {
                    words.Append(m.Value.Replace('-', ' '));
                    words.Append(' ');
                    if (m.Value.IndexOf('-') >= 0)
                    {
                        joined.Append(m.Value.Replace("-", ""));
                        joined.Append(' ');
                    }
                }
            }
            return words.Append(joined.ToString()).ToString();
        }

        #endregion

        #region Text extraction

        private static string ExtractText(string path, string extension)
        {
            switch (extension)
            {
                case "txt":
                case "eml":
                case "sam":
                case "dat":
                    return File.ReadAllText(path);
                case "htm":
                case "html":
                case "xml":
                    return WebUtility.HtmlDecode(TagRegex.Replace(File.ReadAllText(path), " "));
                case "rtf":
                    return RtfControlRegex.Replace(File.ReadAllText(path, Encoding.Default), " ");
                case "docx":
                case "xlsx":
                    return ZipXmlText(File.ReadAllBytes(path));
                case "pdf":
                    return PdfText(File.ReadAllBytes(path));
                default:
                    return BinaryText(File.ReadAllBytes(path));
            }
        }

        /// <summary>
        /// The text of the XML parts of an Office Open XML package (a zip file), read through its
        /// local file headers.
        /// </summary>
        private static string ZipXmlText(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            while (pos + 30 <= data.Length && BitConverter.ToInt32(data, pos) == 0x04034b50)
            {
                int method = BitConverter.ToUInt16(data, pos + 8);
                int size = BitConverter.ToInt32(data, pos + 18);
                int nameLength = BitConverter.ToUInt16(data, pos + 26);
                int extraLength = BitConverter.ToUInt16(data, pos + 28);
                string name = Encoding.UTF8.GetString(data, pos + 30, nameLength);
                int start = pos + 30 + nameLength + extraLength;
                if (size <= 0 || start + size > data.Length)
                    break;

                if (name.EndsWith(".xml") && (method == 0 || method == 8))
                {
                    Stream s = new MemoryStream(data, start, size);
                    if (method == 8)
                        s = new DeflateStream(s, CompressionMode.Decompress);
                    using (StreamReader r = new StreamReader(s, Encoding.UTF8))
                    {
                        sb.Append(WebUtility.HtmlDecode(TagRegex.Replace(r.ReadToEnd(), " ")));
                        sb.Append('\n');
                    }
                }
                pos = start + size;
            }
            return sb.ToString();
        }

        /// <summary>
        /// The strings shown by the text operators of a PDF file, in its plain and its
        /// Flate-compressed content streams.
        /// </summary>
        private static string PdfText(byte[] data)
        {
            string raw = Encoding.GetEncoding(28591).GetString(data);
            StringBuilder content = new StringBuilder(raw);
            foreach (Match m in PdfStreamRegex.Matches(raw))
            {
                int start = m.Index + m.Length;
                int end = raw.IndexOf("endstream", start, StringComparison.Ordinal);
                if (end < 0 || end - start < 2)
                    continue;
                try
                {
                    // Skips the two bytes of the zlib header.
                    using (DeflateStream s = new DeflateStream(new MemoryStream(data, start + 2, end - start - 2), CompressionMode.Decompress))
                    using (StreamReader r = new StreamReader(s, Encoding.GetEncoding(28591)))
                    {
                        content.Append('\n');
                        content.Append(r.ReadToEnd());
                    }
                }
                catch (InvalidDataException)
                {
                    // Not a Flate stream (an image or another filter).
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (Match m in PdfStringRegex.Matches(content.ToString()))
            {
                if (m.Groups["s"].Success)
                    sb.Append(m.Groups["s"].Value);
                else
                    foreach (Match part in Regex.Matches(m.Groups["a"].Value, @"\((?<s>(?:\\.|[^\\)])*)\)"))
                        sb.Append(part.Groups["s"].Value);
                sb.Append(' ');
            }
            return sb.ToString();
        }

        /// <summary>
        /// The runs of printable characters of a binary file, read both as single bytes and as
        /// UTF-16 (older Office files keep their text in either form).
        /// </summary>
        private static string BinaryText(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder run = new StringBuilder();
            for (int i = 0; i <= data.Length; i++)
            {
                char c = (i < data.Length) ? (char)data[i] : '\0';
                if (c >= ' ' && c < 0x7f || c == '\t')
                {
                    run.Append(c);
                    continue;
                }
                if (run.Length >= 4)
                {
                    sb.Append(run.ToString());
                    sb.Append('\n');
                }
                run.Length = 0;
            }
            for (int i = 0; i + 1 <= data.Length; i += 2)
            {
                char c = (i + 1 < data.Length) ? (char)(data[i] | (data[i + 1] << 8)) : '\0';
                if (!char.IsControl(c) && !char.IsSurrogate(c) && c != '\uffff')
                {
                    run.Append(c);
                    continue;
                }
                if (run.Length >= 4)
                {
                    sb.Append(run.ToString());
                    sb.Append('\n');
                }
                run.Length = 0;
            }
            return sb.ToString();
        }

        #endregion

        #region Searching

        /// <summary>
        /// Searches the index at p.Location and appends what the data source makes of each hit.
        /// An index that was never built holds no documents.
        /// </summary>
        public SearchCompletionCode Search(IIndexParameters p, ISearchFilter filter, SearchResults results)
        {
            if (job.isCancelled())
                return SearchCompletionCode.Abort;

            LuceneDirectory dir = FSDirectory.Open(new DirectoryInfo(p.Location));
            string searchString = filter.SearchString;
            if (searchString == null || searchString.Trim().Length == 0 || !DirectoryReader.IndexExists(dir))
                return SearchCompletionCode.OK;

            Query query = (filter.SearchType == SearchType.Text) ? ParseAnyWords(searchString) : ParseBoolean(searchString);

            reader = DirectoryReader.Open(dir);
            IndexSearcher searcher = new IndexSearcher(reader);
            TopScoreDocCollector top = TopScoreDocCollector.Create(Math.Max(1, reader.MaxDoc), true);
            try
            {
                searcher.Search(query, new TimeLimitingCollector(top, TimeLimitingCollector.GlobalCounter,
                    (long)isd.SearchTimeout * 1000));
            }
            catch (TimeLimitingCollector.TimeExceededException)
            {
                // The hits found until the timeout are returned.
            }
            TopDocs hits = top.GetTopDocs();

            ArrayList scoreDocs = new ArrayList(hits.ScoreDocs);
            if (filter.Ascending)
                scoreDocs.Reverse();

            IDataSource ds = CreateDataSource(p);
            foreach (ScoreDoc hit in scoreDocs)
            {
                if (job.isCancelled())
                    return SearchCompletionCode.Abort;

                Document d = searcher.Doc(hit.Doc);
                int score = (hits.MaxScore > 0) ? (int)Math.Round(100 * hit.Score / hits.MaxScore) : 0;

                object doc = ds.GetDocumentFromID(d.Get(DocNameField), d.Get(InfoField));
                if (doc == null)
                    continue;

                if (filter.AssociateResults)
                    results.AppendResult(ds.AssociateDocumentToItem(doc, filter.SearchItem, score));
                else
                    results.AppendResult(doc);
            }

            reader.Dispose();
            reader = null;
            return SearchCompletionCode.OK;
        }

        /// <summary>
        /// A list of words and quoted phrases of which any may match the document text.
        /// </summary>
        private static Query ParseAnyWords(string s)
        {
            BooleanQuery q = new BooleanQuery();
            foreach (Match m in QueryTokenRegex.Matches(s))
            {
                Query part = null;
                if (m.Groups["phrase"].Success)
                    part = TermsQuery(ContentsField, m.Groups["phrase"].Value);
                else if (m.Groups["word"].Success)
                    part = TermsQuery(ContentsField, m.Groups["word"].Value);
                if (part != null)
                    q.Add(part, Occur.SHOULD);
            }
            return q;
        }

        /// <summary>
        /// A boolean request: "field contains (value)" tests, words and quoted phrases joined by
        /// "and", "or" and "not", grouped with parentheses; "and" binds closer than "or".
        /// </summary>
        private static Query ParseBoolean(string s)
        {
            ArrayList tokens = new ArrayList();
            foreach (Match m in QueryTokenRegex.Matches(s))
                tokens.Add(m);
            int pos = 0;
            Query q = ParseOr(tokens, ref pos);
            return (q != null) ? q : new BooleanQuery();
        }

        private static Query ParseOr(ArrayList tokens, ref int pos)
        {
            BooleanQuery q = new BooleanQuery();
            Query first = ParseAnd(tokens, ref pos);
            if (first != null)
                q.Add(first, Occur.SHOULD);
            while (IsWord(tokens, pos, "or"))
            {
                pos++;
                Query next = ParseAnd(tokens, ref pos);
                if (next != null)
                    q.Add(next, Occur.SHOULD);
            }
            return (q.Clauses.Count == 1) ? q.Clauses[0].Query : q;
        }

        private static Query ParseAnd(ArrayList tokens, ref int pos)
        {
            BooleanQuery q = new BooleanQuery();
            bool negate = false;
            while (pos < tokens.Count && !IsGroup(tokens, pos, "close") && !IsWord(tokens, pos, "or"))
            {
                if (IsWord(tokens, pos, "and"))
                {
                    pos++;
                    continue;
                }
                if (IsWord(tokens, pos, "not"))
                {
                    pos++;
                    negate = true;
                    continue;
                }
                Query part = ParsePrimary(tokens, ref pos);
                if (part != null)
                    q.Add(part, negate ? Occur.MUST_NOT : Occur.MUST);
                negate = false;
            }
            if (q.Clauses.Count == 0)
                return null;
            if (q.Clauses.Count == 1 && q.Clauses[0].Occur == Occur.MUST)
                return q.Clauses[0].Query;
            return q;
        }

        private static Query ParsePrimary(ArrayList tokens, ref int pos)
        {
            Match m = (Match)tokens[pos++];
            if (m.Groups["open"].Success)
            {
                Query inner = ParseOr(tokens, ref pos);
                if (IsGroup(tokens, pos, "close"))
                    pos++;
                return inner;
            }
            if (m.Groups["phrase"].Success)
                return TermsQuery(ContentsField, m.Groups["phrase"].Value);

            string word = m.Groups["word"].Value;
            if (IsWord(tokens, pos, "contains"))
            {
                pos++;
                string field = word.ToLower();
                if (!IsGroup(tokens, pos, "open"))
                    return (pos < tokens.Count) ? TermsQuery(field, ((Match)tokens[pos++]).Value.Trim().Trim('"')) : null;

                // The value is every word and phrase up to the closing parenthesis, as one phrase.
                pos++;
                StringBuilder value = new StringBuilder();
                while (pos < tokens.Count && !IsGroup(tokens, pos, "close"))
                {
                    Match v = (Match)tokens[pos++];
                    value.Append(v.Groups["phrase"].Success ? v.Groups["phrase"].Value : v.Groups["word"].Value);
                    value.Append(' ');
                }
                if (pos < tokens.Count)
                    pos++;
                return TermsQuery(field, value.ToString());
            }
            return TermsQuery(ContentsField, word);
        }

        private static bool IsWord(ArrayList tokens, int pos, string word)
        {
            return pos < tokens.Count && string.Compare(((Match)tokens[pos]).Groups["word"].Value, word, true) == 0;
        }

        private static bool IsGroup(ArrayList tokens, int pos, string group)
        {
            return pos < tokens.Count && ((Match)tokens[pos]).Groups[group].Success;
        }

        /// <summary>
        /// One word (with the wildcards '*' and '?'), or a phrase of words, in one field. A
        /// backslash makes the next character plain text, which is not part of any word.
        /// </summary>
        private static Query TermsQuery(string field, string text)
        {
            text = Regex.Replace(text.ToLower(), @"\\.", " ");
            ArrayList words = new ArrayList();
            foreach (Match m in QueryWordRegex.Matches(text))
                words.Add(m.Value);

            if (words.Count == 0)
                return null;
            if (words.Count == 1)
                return WordQuery(field, (string)words[0]);

            bool wildcard = false;
            foreach (string w in words)
                wildcard |= (w.IndexOfAny(new char[] { '*', '?' }) >= 0);

            if (wildcard)
            {
                BooleanQuery all = new BooleanQuery();
                foreach (string w in words)
                    all.Add(WordQuery(field, w), Occur.MUST);
                return all;
            }

            PhraseQuery phrase = new PhraseQuery();
            foreach (string w in words)
                phrase.Add(new Term(field, w));
            return phrase;
        }

        private static Query WordQuery(string field, string word)
        {
            if (word.IndexOfAny(new char[] { '*', '?' }) >= 0)
                return new WildcardQuery(new Term(field, word));
            return new TermQuery(new Term(field, word));
        }

        #endregion

        private IDataSource CreateDataSource(IIndexParameters p)
        {
            string typeID = (p.DataSourceParameters != null) ? p.DataSourceParameters.DataSourceTypeID : p.ID;
            IDataSourceFactory factory = isd.GetDataSourceFactory(typeID);
            if (factory == null)
            {
                throw new ApplicationException("DataSourceFactory with type ID " + typeID + " not registered");
            }
            return factory.CreateDataSource(p.DataSourceParameters);
        }

        /// <summary>
        /// Releases what a job that ended early left open: an unfinished index is rolled back,
        /// so the index on disk stays as it was.
        /// </summary>
        public void cleanup()
        {
            if (writer != null)
            {
                writer.Rollback();
                writer = null;
            }
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }
    }
}
