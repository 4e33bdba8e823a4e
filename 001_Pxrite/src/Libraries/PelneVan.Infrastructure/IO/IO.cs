/*
 * Provides text file plumbing for settings and data files. CsvReader turns each record, which may
 * span several physical lines inside quotes, into a list of fields by feeding every character plus
 * an end marker to two small state machines, and CsvWriter emits fields with quoting and doubled
 * quotes. FileHelper wraps file access in stream or text callbacks, saving through a temporary
 * file and a timestamped backup that DeleteBackups later prunes. PathList keeps a recently used
 * path list, ProfileBase holds string key/value pairs that CsvProfile loads and saves as a
 * two-column CSV, and UserData resolves the application, resource and user data directories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PelneVan.Core;

namespace PelneVan.IO
{
    /// <summary>
    /// CSV データの読み込みの処理をします。
    /// </summary>
    public class CsvReader : ManagedDisposable
    {
        /// <summary>
        /// The source reader; dropped to null during disposal.
        /// </summary>
        private TextReader baseReader;
        /// <summary>
        /// Fields of the most recent record; ReadRow clears and refills it, and GetRow returns a
        /// copy.
        /// </summary>
        private List<string> row;
        /// <summary>
        /// Scanners in the order ReadRow offers each character to them; the normal scanner must
        /// come first, as explained in ReadRow.
        /// </summary>
        private Scanner[] scanners;
        private Scanner normalScanner;
        private Scanner quotedScanner;

        /// <summary>
        /// CsvReader クラスの新しいインスタンスを、指定したストリーム上で行われる、
        /// 非 Unicode 形式である TextReader クラスで初期化します。
        /// </summary>
        /// <param name="reader">追加する TextReader。</param>
        public CsvReader(TextReader reader) : base()
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            this.baseReader = reader;
            this.row = new List<string>();

            this.scanners = new Scanner[2];
            this.scanners[0] = this.normalScanner = new NormalScanner();
            this.scanners[1] = this.quotedScanner = new QuotedScanner();
        }

        /// <summary>
        /// 破棄時に入力元の TextReader を閉じるかどうかを取得または設定します。
        /// </summary>
        public bool CloseInput { get; set; }

        /// <summary>
        /// TextReader を閉じ、すべてのリソースを開放します。
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }

        /// <summary>
        /// 読み込んだ列を配列に変換して取り出します。
        /// </summary>
        /// <returns>読み込んだ列。</returns>
        public string[] GetRow()
        {
            return this.row.ToArray();
        }

        /// <summary>
        /// ストリームから行を読み込み CSV の行として操作可能な状態にします。
        /// </summary>
        /// <returns>True 行を読み込んだ。</returns>
        /// <remarks>
        /// EOF の場合 False を返します。
        /// </remarks>
        public bool Read()
        {
            this.AssertNotDisposed();

            var line = this.baseReader.ReadLine();
            string next;
            // A record continues onto the next physical line while its double-quote count is odd,
            // meaning a quoted field is still open. For example the lines a,"b and c" join into
            // a,"b + Environment.NewLine + c". If input ends while a quote is open, the text
            // gathered so far is parsed as is.
            while (line != null && line.Count(c => c == DoubleQuoteChar) % 2 != 0 && (next = this.baseReader.ReadLine()) != null)
            {
                line += Environment.NewLine + next;
            }
            // An empty line still counts as a record and yields a row with no fields.
            if (line != null)
            {
                this.ReadRow(line);
                return true;
            }

            return false;
        }

        /// <summary>
        /// チェーン末尾の管理することを宣言したリソースを解放します。
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // The wrapped reader is closed only when CloseInput is set; otherwise the caller keeps
            // ownership of it.
            if (this.CloseInput && this.baseReader != null)
            {
                this.baseReader.Close();
            }

            this.baseReader = null;
        }

        private void ReadRow(string line)
        {
            this.row.Clear();

            if (string.IsNullOrEmpty(line))
            {
                return;
            }

            // The loop runs one step past the end and passes -1 as an end marker so the scanners
            // flush the final field.
            for (int i = 0; i <= line.Length; ++i)
            {
                var code = (i < line.Length) ? line[i] : -1;

                // Before each scanner runs, the normal scanner is enabled only while no quoted
                // field is open, judged by the quoted scanner's state before it sees the current
                // character. So an opening quote reaches the normal scanner first, which ignores
                // it, and the comma after a closing quote is taken by the quoted scanner alone
                // instead of also becoming an empty field. The quoted scanner is always enabled so
                // it can spot an opening quote. The line "a",b thus gives [a, b].
                foreach (var scanner in this.scanners)
                {
                    this.normalScanner.Enabled = !this.quotedScanner.IsRunning;
                    this.quotedScanner.Enabled = true;

                    if (scanner.Enabled)
                    {
                        var value = scanner.Scan(code);
                        // A non-null value means a scanner completed a field; fields are appended
                        // in the order they finish.
                        if (value != null)
                        {
                            this.row.Add(value);
                        }
                    }
                }
            }
        }

        internal const char DoubleQuoteChar = '"';
        internal const char FieldSeparatorChar = ',';

        /// <summary>
        /// Per-character state machine: Scan receives a character code, or -1 at end of line, and
        /// returns a finished field or null. IsRunning is true while a field is being collected.
        /// </summary>
        private abstract class Scanner
        {
            public Scanner()
            {
                this.Enabled = true;
            }

            public bool Enabled { get; set; }

            public bool IsRunning { get; protected set; }

            public abstract string Scan(int code);
        }

        private sealed class NormalScanner : Scanner
        {
            /// <summary>
            /// Previous code seen, used at end of line to detect that a trailing comma leaves one
            /// more empty field.
            /// </summary>
            private int lastCode;
            private StringBuilder builder;

            public override string Scan(int code)
            {
                string result = null;

                if (this.IsRunning)
                {
                    // Inside an unquoted field, end of line, a comma or a double quote closes the
                    // field; the closing character itself is not kept.
                    switch (code)
                    {
                        case -1:
                        case CsvReader.DoubleQuoteChar:
                        case CsvReader.FieldSeparatorChar:
                            result = builder.ToString();
                            this.builder = null;
                            this.IsRunning = false;
                            break;

                        default:
                            builder.Append((char)code);
                            break;
                    }
                }
                else
                {
                    switch (code)
                    {
                        // At end of line only a preceding comma produces a field: a, gives [a,
                        // empty], and a line holding just a comma gives two empty fields.
                        case -1: // -1 is EOF.
                            if (this.lastCode == CsvReader.FieldSeparatorChar) // "a,"
                            {
                                result = string.Empty;
                            }
                            break;

                        // A quote outside a field is left for the quoted scanner.
                        case CsvReader.DoubleQuoteChar:
                            break;

                        // A comma with no field in progress is an empty field, as in the middle of
                        // a,,b.
                        case CsvReader.FieldSeparatorChar:
                            result = string.Empty;
                            break;

                        default:
                            this.builder = new StringBuilder();
                            this.builder.Append((char)code);
                            this.IsRunning = true;
                            break;
                    }
                }

                this.lastCode = code;
                return result;
            }
        }

        private sealed class QuotedScanner : Scanner
        {
            private int lastCode;
            private StringBuilder builder;

            public override string Scan(int code)
            {
                string result = null;

                if (this.IsRunning)
                {
                    // Two quotes in a row inside a quoted field stand for one literal quote; a
                    // single quote followed by anything else closes the field. The text "a""b"
                    // yields a"b.
                    bool isEscapeSequence = this.lastCode == CsvReader.DoubleQuoteChar && code == CsvReader.DoubleQuoteChar;
                    bool isEofAfterEscapeSequence = this.lastCode == CsvReader.DoubleQuoteChar && code != CsvReader.DoubleQuoteChar;

                    // Closing here also consumes the character after the closing quote, normally
                    // the comma, which is then remembered in lastCode.
                    if (code == -1 || isEofAfterEscapeSequence) // -1 is EOF.
                    {
                        result = builder.ToString();
                        this.builder = null;
                        this.IsRunning = false;
                    }
                    else if (code != CsvReader.DoubleQuoteChar)
                    {
                        // Every character except a quote is added as is; a doubled quote is added
                        // once by the escape branch below.
                        builder.Append((char)code);
                    }

                    if (isEscapeSequence)
                    {
                        builder.Append(CsvReader.DoubleQuoteChar);
                    }

                    // Resetting lastCode after an escape keeps the second quote of a pair from
                    // closing the field on the next character.
                    this.lastCode = isEscapeSequence ? 0 : code;
                }
                else
                {
                    // An opening quote starts a quoted field. lastCode is reset on every call in
                    // this branch, so only a comma consumed while closing a quoted field triggers
                    // the trailing empty field, as in "a", giving [a, empty].
                    if (code == CsvReader.DoubleQuoteChar)
                    {
                        this.builder = new StringBuilder();
                        this.IsRunning = true;
                    }
                    else if (code == -1 && this.lastCode == CsvReader.FieldSeparatorChar) // "\"a\","
                    {
                        result = string.Empty;
                    }

                    this.lastCode = 0;
                }

                return result;
            }
        }
    }

    /// <summary>
    /// CSV データの書き込みの処理をします。
    /// </summary>
    public class CsvWriter : ManagedDisposable
    {
        private TextWriter baseWriter;
        private int fieldCount;

        /// <summary>
        /// CsvWriter クラスの新しいインスタンスを、指定したストリーム上で行われる、
        /// 非 Unicode 形式である TextWriter クラスで初期化します。
        /// </summary>
        /// <param name="writer">出力先の非 Unicode TextWriter。</param>
        public CsvWriter(TextWriter writer) : base()
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            this.baseWriter = writer;
        }

        /// <summary>
        /// 破棄時に出力先の TextWriter を閉じるかどうかを取得または設定します。
        /// </summary>
        public bool CloseOutput { get; set; }

        /// <summary>
        /// TextWrite を閉じ、すべてのリソースを開放します。
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }

        /// <summary>
        /// CSV の1フィールド分のデータを出力します。
        /// </summary>
        /// <param name="value">書き込む値。</param>
        public void WriteField(string value)
        {
            this.AssertNotDisposed();

            // Fields after the first in a row are preceded by a comma; WriteRowEnd resets the
            // count.
            if (this.fieldCount > 0)
            {
                this.baseWriter.Write(',');
            }

            var builder = new StringBuilder();
            var needsQuotes = false;
            // Null and empty both produce an empty, unquoted field.
            if (!string.IsNullOrEmpty(value))
            {
                foreach (var c in value)
                {
                    switch (c)
                    {
                        // A quote is appended here and again after the switch, doubling it, and
                        // forces quoting: the value a"b is written as "a""b".
                        case '"':
                            builder.Append(c);
                            needsQuotes = true;
                            break;

                        case ',':
                        // Commas and line breaks are kept as they are but force the field into
                        // quotes, so a,b is written as "a,b".
                        case '\r':
                        case '\n':
                            needsQuotes = true;
                            break;
                    }
                    builder.Append(c);
                }
            }

            if (needsQuotes)
            {
                this.baseWriter.Write('\"');
            }
            this.baseWriter.Write(builder.ToString());
            if (needsQuotes)
            {
                this.baseWriter.Write('\"');
            }

            ++this.fieldCount;
        }

        /// <summary>
        /// CSV の行を終了します。
        /// </summary>
        public void WriteRowEnd()
        {
            this.AssertNotDisposed();

            // Ending a row with no fields written is a no-op, so no blank line is ever emitted.
            if (this.fieldCount > 0)
            {
                this.baseWriter.WriteLine();
                this.fieldCount = 0;
            }
        }

        /// <summary>
        /// CSV の1行分のデータを出力します。
        /// </summary>
        /// <param name="value">値コレクション。</param>
        public void WriteRow(IEnumerable<string> value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.AssertNotDisposed();

            // Closes any row left open by earlier WriteField calls so the given values start a new
            // line; an empty sequence writes nothing.
            this.WriteRowEnd();

            foreach (var item in value)
            {
                this.WriteField(item);
            }

            this.WriteRowEnd();
        }

        /// <summary>
        /// チェーン末尾の管理することを宣言したリソースを解放します。
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // The wrapped writer is closed only when CloseOutput is set; otherwise the caller
            // keeps ownership of it.
            if (this.CloseOutput && this.baseWriter != null)
            {
                this.baseWriter.Close();
            }

            this.baseWriter = null;
        }
    }

    /// <summary>
    /// ファイルの読み書きを補助する機能を提供します。
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// ファイルの Stream を読み込みます。
        /// </summary>
        /// <param name="path">読み込むファイルの位置。</param>
        /// <param name="action">Stream に対する読み込みの処理。</param>
        /// <returns>True ファイルを読み込んだ。</returns>
        public static bool Load(string path, Action<Stream> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // A null or empty path, or a missing file, returns false without calling action; an
            // exception from action propagates after the stream is closed.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (File.Exists(path))
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    action(stream);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// ファイルの内容を出力して、書き込みます。
        /// </summary>
        /// <param name="path">書き込むファイルの位置。</param>
        /// <param name="action">Stream に対する書き込みの処理。</param>
        /// <returns>True 破損なくファイルを上書きした。</returns>
        public static bool Save(string path, Action<Stream> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Creates the target directory when needed; a bare file name has no directory part and
            // is resolved against the current directory.
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Writes to a sibling temporary file first, so data.csv is written as data.csv.$$$ and
            // an exception from action leaves the existing file untouched.
            var tempPath = FileHelper.AppendExtension(path, ".$$$");
            using (var stream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
            {
                action(stream);
            }

            if (File.Exists(tempPath))
            {
                // The backup name appends the current time, formatted by Serializer.Encode, and
                // .bak to the full file name; a file already bearing that name is deleted first so
                // the move below does not collide.
                var backupPath = FileHelper.AppendExtension(path, Serializer.Encode(DateTime.Now, ".yyyyMMddHHmmss.bak"));
                File.Delete(backupPath);

                // The saved file takes over the creation time of the file it replaces, or the
                // current time when there was none.
                var timestamp = DateTime.Now;
                if (File.Exists(path))
                {
                    timestamp = File.GetCreationTime(path);
                    File.Move(path, backupPath);
                }

                // The temporary file is moved into place only if the target name is now free;
                // otherwise false is returned and the .$$$ file stays where it is.
                if (!File.Exists(path) && !Directory.Exists(path))
                {
                    File.Move(tempPath, path);
                    File.SetCreationTime(path, timestamp);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ファイルを<see cref="System.String"/>型の<see cref="System.Collections.Generic.IEnumerable{T}"/>型として、
        /// 一行ごとに読み込みます。
        /// </summary>
        /// <param name="path">読み込むのファイル位置。</param>
        /// <returns>読み込んだ行。</returns>
        public static IEnumerable<string> ReadLines(string path)
        {
            // Being an iterator, the path check and file opening run only when enumeration starts,
            // and the file stays open until enumeration ends or the enumerator is disposed; a
            // missing file yields an empty sequence.
            if (string.IsNullOrEmpty(path))
            {
                yield break;
            }

            if (File.Exists(path))
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (var reader = new StreamReader(stream, detectEncodingFromByteOrderMarks: true))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        yield return line;
                    }
                }
            }
        }

        /// <summary>
        /// ファイルからテキストを読み込みます。
        /// </summary>
        /// <param name="path">読み込むファイルの位置。</param>
        /// <param name="action">TextReader に対する読み込みの処理。</param>
        /// <returns>True ファイルを読み込んだ。</returns>
        public static bool LoadText(string path, Action<TextReader> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            return Load(path,
                stream =>
                {
                    using (var reader = new StreamReader(stream, detectEncodingFromByteOrderMarks: true))
                    {
                        action(reader);
                    }
                });
        }

        /// <summary>
        /// ファイルにテキストを UTF-8 で書き込みます。
        /// </summary>
        /// <param name="path">書き込むファイルの位置。</param>
        /// <param name="action">Stream に対する書き込みの処理。</param>
        /// <returns>True 破損なくファイルを上書きしました。</returns>
        public static bool SaveText(string path, Action<TextWriter> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // The writer is disposed inside the callback so its buffer is flushed to the temporary
            // file before Save moves it into place. Encoding.UTF8 writes a byte order mark.
            return Save(path,
                stream =>
                {
                    using (var writer = new StreamWriter(stream, Encoding.UTF8))
                    {
                        action(writer);
                    }
                });
        }

        /// <summary>
        /// ファイルを指定した数だけ残して、それ以前の古いファイルを削除します。
        /// </summary>
        /// <param name="path">対象となる元ファイル名。</param>
        /// <param name="maxCount">残す数。</param>
        public static void DeleteBackups(string path, int maxCount)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // A negative count is treated as zero, which deletes every matching backup.
            maxCount = Math.Max(0, maxCount);
            path = Path.GetFullPath(path);
            var directory = Path.GetDirectoryName(path);
            if (!Directory.Exists(directory))
            {
                return;
            }

            // Keeps files whose names fit the backup pattern (a name, a dot, fourteen digits,
            // .bak) and whose name part starts with the full path, compared ordinally.
            var paths = Directory.EnumerateFiles(directory)
                                 .Where(x => { var m = backupPathRegex.Match(x); return m.Success && m.Groups["name"].Value.StartsWith(path, StringComparison.Ordinal); })
                                 .ToList();

            if (paths.Count <= maxCount)
            {
                return;
            }

            // The digits run from year down to second at fixed width, so for the same name ordinal
            // order puts older backups first and the oldest surplus ones are deleted: five backups
            // with maxCount 2 lose the first three.
            paths.Sort(StringComparer.Ordinal);
            foreach (var item in paths.Take(paths.Count - maxCount))
            {
                File.Delete(item);
            }
        }

        private static string AppendExtension(string path, string value)
        {
            // Adds value after the current extension instead of replacing it: data.csv with .$$$
            // gives data.csv.$$$, and a name with no extension simply gets value appended.
            return Path.ChangeExtension(path, Path.GetExtension(path) + value);
        }

        private static readonly Regex backupPathRegex
            = new Regex(@"(?<name>.+)\.(?<yyyy>[0-9]{4})(?<MM>[0-9]{2})(?<dd>[0-9]{2})(?<HH>[0-9]{2})(?<mm>[0-9]{2})(?<ss>[0-9]{2})\.bak",
                        RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }

    /// <summary>
    /// ファイルパスの処理を補助する機能を提供します。
    /// </summary>
    public static class PathHelper
    {
        /// <summary>
        /// パスを相対パスにします。
        /// </summary>
        /// <param name="target">相対パスに変換する対象パス。</param>
        /// <param name="currentDirectory">対象が存在するディレクトリ。</param>
        /// <returns>相対パス。</returns>
        public static string MakeRelative(string target, string currentDirectory)
        {
            if (string.IsNullOrEmpty(target))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(currentDirectory))
            {
                return target;
            }

            // Both paths are placed under the same fixed file URI root with forward slashes so
            // Uri.MakeRelativeUri can compute the difference. The current directory gets a
            // trailing separator so its last segment counts as a folder: target a\b\c.txt from a\d
            // gives ../b/c.txt, with forward slashes in the result.
            Func<string, string> format = (value) => { return @"file:///C:/" + value.Replace(Path.DirectorySeparatorChar, '/'); };
            var uriTarget = new Uri(format(target), UriKind.Absolute);
            var uriCurrent = new Uri(format(currentDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar), UriKind.Absolute);
            var uriResult = uriCurrent.MakeRelativeUri(uriTarget);
            // The relative URI comes back percent-escaped, so it is unescaped to restore
            // characters such as spaces.
            return Uri.UnescapeDataString(uriResult.ToString());
        }
    }

    /// <summary>
    /// 開いたパスのリストを管理するデータを表します。
    /// </summary>
    public class PathList
    {
        private List<string> paths;

        /// <summary>
        /// PathList クラスの新しいインスタンスを生成します。
        /// </summary>
        public PathList()
        {
            this.paths = new List<string>();
            // A read-only wrapper over the live list, so it reflects every later change.
            this.Paths = new System.Collections.ObjectModel.ReadOnlyCollection<string>(this.paths);
        }

        /// <summary>
        /// 読み込んだパス一覧を取得します。
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<string> Paths { get; private set; }

        /// <summary>
        /// 変更したかどうかを取得します。
        /// </summary>
        public bool Modified { get; private set; }

        /// <summary>
        /// パスを追加します。
        /// </summary>
        /// <param name="value">追加するパス。</param>
        public void AppendPath(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // Re-adding the most recent path changes nothing and leaves Modified as it was.
            if (string.Equals(value, paths.LastOrDefault(), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Earlier copies, compared case-insensitively, are removed so the path moves to the
            // end, the most recent position.
            paths.RemoveAll(x => string.Equals(x, value, StringComparison.OrdinalIgnoreCase));
            paths.Add(value);

            Modified = true;
        }

        /// <summary>
        /// プロファイルを読み込みます。
        /// </summary>
        /// <param name="reader">読み込む TextReader。</param>
        public void Load(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Replaces the current list; blank lines are skipped and duplicates in the input are
            // kept as read.
            paths.Clear();

            string entry = null;
            while ((entry = reader.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(entry))
                {
                    paths.Add(entry);
                }
            }

            Modified = false;
        }

        /// <summary>
        /// プロファイルを書き込みます。
        /// </summary>
        /// <param name="writer">書き込む TextWriter。</param>
        public void Save(TextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            foreach (var path in paths)
            {
                writer.WriteLine(path);
            }

            Modified = false;
        }
    }

    /// <summary>
    /// プロファイルとして振る舞うクラスのためのベースクラスです。
    /// </summary>
    public abstract class ProfileBase : IProfile
    {
        private Dictionary<string, string> entries;

        /// <summary>
        /// プロファイルの新しいインスタンスを、初期化します。
        /// </summary>
        protected ProfileBase()
        {
            // Keys are compared ordinally, so they are case-sensitive.
            this.entries = new Dictionary<string, string>(StringComparer.Ordinal);
        }

        /// <summary>
        /// 値を取得、あるいは設定します。
        /// </summary>
        public string this[string key]
        {
            get { return this.GetValue(key); }
            set { this.SetValue(key, value); }
        }

        /// <summary>
        /// プロファイルを読み込みます。
        /// </summary>
        /// <param name="reader">読み込むTextReader。</param>
        public abstract void Read(TextReader reader);

        /// <summary>
        /// プロファイルを書き込みます。
        /// </summary>
        /// <param name="writer">書き込むTextWriter。</param>
        public abstract void Write(TextWriter writer);

        /// <summary>
        /// 値を取得します。
        /// </summary>
        /// <param name="key">キー。</param>
        /// <returns>値。</returns>
        public string GetValue(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (key.Length == 0)
            {
                throw new ArgumentException("Value must be a non-empty string.", "key");
            }

            string entry;
            if (this.entries.TryGetValue(key, out entry))
            {
                return entry;
            }

            // A missing key gives an empty string, while a key stored with a null value returns
            // null.
            return string.Empty;
        }

        /// <summary>
        /// 値を設定します。
        /// </summary>
        /// <param name="key">キー。</param>
        /// <param name="value">値。</param>
        public void SetValue(string key, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (key.Length == 0)
            {
                throw new ArgumentException("Value must be a non-empty string.", "key");
            }

            // Adds or overwrites the entry; null values are accepted.
            if (this.entries.ContainsKey(key))
            {
                this.entries[key] = value;
            }
            else
            {
                this.entries.Add(key, value);
            }
        }

        /// <summary>
        /// キーで整列したリストを取得します。
        /// </summary>
        /// <returns>整列したリスト。</returns>
        protected KeyValuePair<string, string>[] GetSortedKeyValues()
        {
            var list = new List<KeyValuePair<string, string>>(this.entries.Count);
            foreach (var entry in this.entries)
            {
                list.Add(entry);
            }

            // Ordinal key order makes the written output order independent of insertion order.
            list.Sort((a, b) => { return string.CompareOrdinal(a.Key, b.Key); });

            return list.ToArray();
        }

        /// <summary>
        /// 保持するすべてのプロファイルを、削除します。
        /// </summary>
        protected void Clear()
        {
            this.entries.Clear();
        }
    }

    /// <summary>
    /// CSVファイルに扱えるプロファイルのクラスです。
    /// </summary>
    public class CsvProfile : ProfileBase
    {
        /// <summary>
        /// プロファイルを読み込みます。
        /// </summary>
        /// <param name="reader">読み込むTextReader。</param>
        public override void Read(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            this.Clear();
            // CsvReader's CloseInput defaults to false, so disposing it leaves the caller's reader
            // open.
            using (var csv = new CsvReader(reader))
            {
                csv.Read(); // skip header

                while (csv.Read())
                {
                    var row = csv.GetRow();
                    // Rows with fewer than two fields or an empty key are skipped, extra fields
                    // are ignored, and a repeated key keeps its last value.
                    if (row.Length >= 2 && !string.IsNullOrEmpty(row[0]))
                    {
                        this.SetValue(row[0], row[1]);
                    }
                }
            }
        }

        /// <summary>
        /// プロファイルを書き込みます。
        /// </summary>
        /// <param name="writer">書き込むTextWriter。</param>
        public override void Write(TextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // CloseOutput defaults to false, so disposing the CsvWriter leaves the caller's writer
            // open.
            using (var csv = new CsvWriter(writer))
            {
                csv.WriteField("key");
                csv.WriteField("value");
                csv.WriteRowEnd();

                foreach (var entry in this.GetSortedKeyValues())
                {
                    csv.WriteField(entry.Key);
                    // Null values are written as empty fields; an empty value gives a line such as
                    // key, which reads back as a two-field row with an empty value.
                    csv.WriteField(entry.Value ?? string.Empty);
                    csv.WriteRowEnd();
                }
            }
        }
    }

    /// <summary>
    /// ユーザーデータの管理の処理をします。
    /// </summary>
    public abstract class UserData
    {
        /// <summary>
        /// ユーザーデータの新しいインスタンスを、初期化します。
        /// </summary>
        protected UserData()
        {
            // BaseDirectory is where the application runs from; ResourceDirectory is its Resources
            // subfolder.
            this.BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            this.ResourceDirectory = Path.Combine(this.BaseDirectory, "Resources");
            // The data directory is resolved from the current working directory, not from
            // BaseDirectory.
            this.DataDirectory = MakeDataDirectory(Environment.CurrentDirectory);
        }

        /// <summary>
        /// アプリケーションの格納先ディレクトリのパスを取得します。
        /// </summary>
        public string BaseDirectory { get; private set; }

        /// <summary>
        /// リソースファイルが格納されているディレクトリのパスを取得します。
        /// </summary>
        public string ResourceDirectory { get; private set; }

        /// <summary>
        /// ユーザーデータが格納されているディレクトリのパスを取得します。
        /// </summary>
        public string DataDirectory { get; private set; }

        private static string MakeDataDirectory(string baseDirectory)
        {
            var baseDataDirectory = Path.Combine(baseDirectory, "UserData");

            // A UserData folder in the working directory takes precedence; otherwise a folder
            // named by AppInfo.BaseName under the user's roaming application data folder is used.
            // Neither directory is created here.
            if (Directory.Exists(baseDataDirectory))
            {
                return baseDataDirectory; // .\UserData
            }

            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                AppInfo.BaseName);
        }
    }
}
