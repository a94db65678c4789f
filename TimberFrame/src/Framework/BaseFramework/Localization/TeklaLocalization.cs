using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Tekla.Structures;
using Tekla.Structures.Datatype;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls.LocalizeForm;

namespace TimberFrame.Framework.BaseFramework.Localization
{
    /// <summary>
    /// Class to read AIL file if it exists.
    /// </summary>
    public class TeklaLocalization
    {
        /// <summary>
        /// Base folder for extensions, read from XSDATADIR and then extended with the extensions
        /// subpath.
        /// </summary>
        private string _extendionFolder;

        /// <summary>
        /// Name of the global AIL file.
        /// </summary>
        private const string GLOBAL_AIL_FILE1 = "Common_strings.ail";

        private const string GLOBAL_AIL_FILE2 = "DotNetDialogStrings.ail";

        /// <summary>
        /// Directory name for localization in Tekla extension folder.
        /// </summary>
        private const string LOCALIZATION_DIRECTORY = "DotAppsStrings";

        /// <summary>
        /// Prefix of labels that have no translation.
        /// </summary>
        private const string ALBL = "albl_";

        /// <summary>
        /// GLobal AIL file.
        /// </summary>
        private readonly Ail _globalAil1;
        private readonly Ail _globalAil2;

        /// <summary>
        /// File handle to the global AIL file.
        /// </summary>
        private FileInfo _globalAilFile1;
        private FileInfo _globalAilFile2;

        /// <summary>
        /// Tekla Structures language language.
        /// </summary>
        private readonly string _language;

        /// <summary>
        /// Local AIL file.
        /// </summary>
        private readonly Ail _localAil;

        /// <summary>
        /// File handle to the local AIL file.
        /// </summary>
        private FileInfo _localAilFile;

        /// <summary>
        /// The XS_MESSAGES folder for localization.
        /// </summary>
        private string _messageFolder;

        public Dictionary<string, Dictionary<string, string>>.KeyCollection Keys { get; set; }

        public Dictionary<string, Dictionary<string, string>>.ValueCollection KeyValues { get; set; }

        /// <summary>
        /// Every loading step has its own catch, so construction never throws. Any file that cannot
        /// be read is replaced by an empty Ail, and lookups in it then fall through.
        /// </summary>
        public TeklaLocalization(string file = "")
        {
            _messageFolder = string.Empty;

            try
            {
                // Settings.GetValue is read only after Dialogs.SetSettings. If either call fails,
                // the language becomes "NONE", which matches no language code in the files.
                Dialogs.SetSettings(string.Empty);

                _language = (string)Settings.GetValue("language");
            }
            catch (Exception)
            {
                _language = "NONE";
            }

            // Initialize files and directories.
            try
            {
                InitializeFiles(file);
            }
            catch (Exception)
            {
                // ignored
            }

            // Initialize the GlobalAIL.
            try
            {
                _globalAil1 = new Ail(_globalAilFile1);
            }
            catch
            {
                _globalAil1 = new Ail();
            }

            try
            {
                _globalAil2 = new Ail(_globalAilFile2);
            }
            catch
            {
                _globalAil2 = new Ail();
            }

            // Initialize the LocalAIL.
            try
            {
                _localAil = new Ail(_localAilFile);

                // Keys and KeyValues come from the local file only, and stay null if that file
                // cannot be loaded.
                Keys = _localAil.Keys;
                KeyValues = _localAil.Values;
            }
            catch
            {
                _localAil = new Ail();
            }
        }

        /// <summary>
        /// Gets text to display.
        /// Priority order: local AIL, global AIL, initial text.
        /// </summary>
        /// <param name="text">Initial text.</param>
        /// <returns></returns>
        public string GetText(string text)
        {
            string resultText = text;
            // Text that is empty is returned unchanged. Passing null throws inside the dictionary
            // lookup.
            if (text != string.Empty)
            {
                if (_localAil.ContainsKey(text) && _localAil[text].ContainsKey(_language))
                {
                    resultText = _localAil[text][_language];
                }
                else if (_globalAil1.ContainsKey(text) && _globalAil1[text].ContainsKey(_language))
                {
                    resultText = _globalAil1[text][_language];
                }
                else if (_globalAil2.ContainsKey(text) && _globalAil2[text].ContainsKey(_language))
                {
                    resultText = _globalAil2[text][_language];
                }
                else
                {
                    // The Tekla lookup is the last fallback. If it throws, the original text is
                    // shown.
                    try
                    {
                        resultText = Tekla.Structures.Dialog.UIControls.LocalizeForm.Localization.GetText(text);
                    }
                    catch
                    {
                        resultText = text;
                    }
                }
            }

            return resultText;
        }

        /// <summary>
        /// Gets text to display.
        /// Priority order: local AIL, global AIL, initial text.
        /// If textEnglish starts with "albl_" returns the English text.
        /// </summary>
        /// <param name="text">Initial text.</param>
        /// <param name="textEnglish">Translated text to replace the initial one if it starts with "albl_".</param>
        /// <returns></returns>
        public string GetText(string text, string textEnglish)
        {
            string result = GetText(text);

            // If the user does not add a translated value, we will get the raw translated text, which we replace with an english one
            if (result.StartsWith(ALBL))
                result = textEnglish;

            return result;
        }

        /// <summary>
        /// Get the files and folders with which to read the localization data.
        /// </summary>
        /// <param name="file"></param>
        private void InitializeFiles(string file)
        {
            // Both options are read into fields that can stay null or empty. Only a missing data
            // folder stops the setup, and the file handles then stay null.
            TeklaStructuresSettings.GetAdvancedOption("XS_MESSAGES", ref _messageFolder);
            TeklaStructuresSettings.GetAdvancedOption("XSDATADIR", ref _extendionFolder);

            if (string.IsNullOrEmpty(_extendionFolder))
            {
                return;
            }

            // The folder in the extension directory is tried first. When a file is not found
            // there, the fallback is XS_MESSAGES\DotAppsStrings.
            _extendionFolder = Path.Combine(_extendionFolder, "environments\\common\\extensions\\");

            if (Directory.Exists(_extendionFolder))
            {
                _localAilFile = new FileInfo(Path.Combine(_extendionFolder, file));
                if (!_localAilFile.Exists)
                {
                    _localAilFile = new FileInfo(Path.Combine(_messageFolder, LOCALIZATION_DIRECTORY, file));
                }

                _globalAilFile1 = new FileInfo(Path.Combine(_extendionFolder, GLOBAL_AIL_FILE1));

                if (!_globalAilFile1.Exists)
                {
                    _globalAilFile1 = new FileInfo(
                        Path.Combine(_messageFolder, LOCALIZATION_DIRECTORY, GLOBAL_AIL_FILE1)
                    );
                }

                _globalAilFile2 = new FileInfo(Path.Combine(_extendionFolder, GLOBAL_AIL_FILE2));

                if (!_globalAilFile2.Exists)
                {
                    _globalAilFile2 = new FileInfo(
                        Path.Combine(_messageFolder, LOCALIZATION_DIRECTORY, GLOBAL_AIL_FILE2)
                    );
                }
            }
            else
            {
                // When there is no extensions folder, all three files are taken from XS_MESSAGES
                // only.
                _localAilFile = new FileInfo(Path.Combine(_messageFolder, LOCALIZATION_DIRECTORY, file));
                _globalAilFile1 = new FileInfo(Path.Combine(_messageFolder, LOCALIZATION_DIRECTORY, GLOBAL_AIL_FILE1));
                _globalAilFile2 = new FileInfo(Path.Combine(_messageFolder, LOCALIZATION_DIRECTORY, GLOBAL_AIL_FILE2));
            }
        }

        /// <summary>
        /// This class is not fully functional for ail files because of the English second parameter in the
        /// entry = ("ENU", "Undefined");
        /// It only serves for basic calls to local and global ail files.
        /// </summary>
        private class Ail : Dictionary<string, Dictionary<string, string>>
        {
            /// <summary>
            /// The file handle.
            /// </summary>
            private readonly FileInfo _file;

            /// <summary>
            /// The parser for label names.
            /// </summary>
            private readonly Regex _parseLabel;

            /// <summary>
            /// The parser for language codes.
            /// </summary>
            private readonly Regex _parseLanguageCode;

            /// <summary>
            /// The parser for translated string.
            /// </summary>
            private readonly Regex _parseTranslateText;

            /// <summary>
            /// Constructor taking in file handle as parameter.
            /// </summary>
            /// <param name="ailFile">Handle for the AIL file.</param>
            public Ail(FileInfo ailFile) : this()
            {
                // A null handle throws here. The caller catches that and uses an empty Ail
                // instead.
                _file = ailFile;

                if (_file.Exists)
                {
                    ReadAil();
                }
            }

            /// <summary>
            /// Constructor to initialize values.
            /// </summary>
            public Ail()
            {
                _file = null;
                // Matches a quoted three-letter language code, and the text in the last quoted
                // argument before ");".
                _parseLanguageCode = new Regex("\"[a-zA-Z]{3}\"");
                _parseTranslateText = new Regex("\\, \"((?:[^\"\\\\]|\\\\.)*)\"\\);");
                _parseLabel = new Regex("albl_\\w*");
            }

            /// <summary>
            /// Escapes escape characters within the given text, so that the text can be embedded in a long C# literal.
            /// </summary>
            /// <param name="src">The source text with potential escape characters.</param>
            /// <returns>The source text with escape characters being escaped.</returns>
            private string EscapeLikeALiteral(string src)
            {
                // Turns backslash escapes read from the file into the real characters, so "\n"
                // becomes a line break. Any letter not listed falls to the default and becomes a
                // tab.
                return Regex.Replace(
                    src,
                    @"\\(?<simple>['""\\0abfnrtv])",
                    match =>
                    {
                        string simple = match.Groups["simple"].Value;
                        switch (simple)
                        {
                            case @"'":
                                return @"'";
                            case @"""":
                                return @"""";
                            case @"0":
                                return "\0";
                            case @"a":
                                return "\a";
                            case @"b":
                                return "\b";
                            case @"f":
                                return "\f";
                            case @"n":
                                return "\n";
                            case @"r":
                                return "\r";
                            case @"t":
                            default:
                                return "\t";
                            case @"v":
                                return "\v";
                        }
                    }
                );
            }

            /// <summary>
            /// Take a line with a label and returns the name of the label.
            /// </summary>
            /// <param name="currentLine">Line where the label is.</param>
            /// <returns></returns>
            private string GetLabelName(string currentLine)
            {
                return _parseLabel.Match(currentLine).Groups[0].Value;
            }

            /// <summary>
            /// Reads the current section of a label.
            /// </summary>
            /// <param name="streamReader">Reader for the AIL file.</param>
            /// <param name="section">Dictionary containing language codes and corresponding translations.</param>
            private void GetLabelSection(TextReader streamReader, ref Dictionary<string, string> section)
            {
                string line = string.Empty;
                // Reads lines until one contains "};". If the file ends before that, ReadLine
                // returns null and the Contains call throws, which ReadAil swallows, keeping only
                // the labels read so far.
                while (!line.Contains("};"))
                {
                    line = streamReader.ReadLine();
                    if (line.Contains("entry = (\""))
                    {
                        string languageCode;
                        string translatedText;
                        try
                        {
                            Match matchLanguageCode = _parseLanguageCode.Match(line);
                            Match matchTranslateText = _parseTranslateText.Match(line);
                            languageCode = matchLanguageCode.Groups[0].Value.Replace("\"", string.Empty);
                            translatedText = matchTranslateText.Groups[1].Value;
                        }
                        catch
                        {
                            languageCode = string.Empty;
                            translatedText = string.Empty;
                        }

                        // The parser may fail so we need to be sure we get something
                        if (languageCode != string.Empty)
                        {
                            // A language code that appears twice in one label makes Add throw, and
                            // that ends the reading of the whole file.
                            section.Add(languageCode, EscapeLikeALiteral(translatedText));
                        }
                    }
                }
            }

            /// <summary>
            /// Read the file to get the labels.
            /// </summary>
            private void ReadAil()
            {
                try
                {
                    using (StreamReader streamReader = new StreamReader(_file.FullName))
                    {
                        ReadLabelDataFromFile(streamReader);
                    }
                }
                catch
                {
                    // Ignored.
                }
            }

            /// <summary>
            /// Main loop to read all lines of the file and add the data to the dictionaries.
            /// </summary>
            /// <param name="streamReader">Reader for the AIL file.</param>
            private void ReadLabelDataFromFile(StreamReader streamReader)
            {
                while (!streamReader.EndOfStream)
                {
                    string currentLine = streamReader.ReadLine();

                    if (currentLine != null && currentLine.Contains("string_utf8"))
                    {
                        string label = GetLabelName(currentLine);
                        Dictionary<string, string> flag = new Dictionary<string, string>();
                        GetLabelSection(streamReader, ref flag);

                        // When a label appears more than once, the first occurrence is the one
                        // kept.
                        if (!ContainsKey(label))
                        {
                            Add(label, flag);
                        }
                    }
                }
            }
        }
    }
}
