/*
 * Builds the statement body of a Tekla Structures C# macro in a StringBuilder, writes it to a file
 * in the macro directory, and runs it. Fluent methods each append one or more `akit.` (dialog
 * automation) or `wpf.` (WPF view automation) statements to the shared `_macro` buffer and return
 * the same builder, so calls chain and statements run in call order. Run wraps the body in a class
 * with a macro entry point that declares the `wpf` and `akit` variables the statements use. It
 * saves the result under a rotating file name and hands it to RunMacro, which waits for any
 * running macro before starting the new one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Tekla.Structures;
using Tekla.Structures.Drawing;
using Tekla.Structures.Model.Operations;

namespace TimberFrame.DashboardCode.MacroBuilders
{
    /// <summary>
    /// Instances are not synchronised, so each builder should be filled by one thread; only the
    /// file-name counter is shared and locked.
    /// </summary>
    public sealed class MacroBuilder
    {
        /// <summary>
        /// Holds only the statements that go inside the generated Run method; the header and
        /// wrapper are added at write time in Run.
        /// </summary>
        private readonly StringBuilder _macro;
        /// <summary>
        /// The `00` format pads the index to two digits, so index 7 gives `macro_07.cs`.
        /// </summary>
        private const string FILE_NAME_FORMAT = "macro_{0:00}.cs";
        /// <summary>
        /// File names rotate through this many indexes (00 to 31), so a file is overwritten only
        /// after 32 further runs in the same process.
        /// </summary>
        private const int MAX_TEMP_FILES = 32;
        /// <summary>
        /// Picks the starting index and also serves as the lock object in GetMacroFileName, so it
        /// is shared by every instance.
        /// </summary>
        private static readonly Random Random = new Random();
        /// <summary>
        /// -1 marks that no name has been handed out yet in this process; after the first call it
        /// always lies in 0..31.
        /// </summary>
        private static int _tempFileIndex = -1;
        public MacroBuilder()
        {
            _macro = new StringBuilder();
        }

        /// <summary>
        /// Seeds the body with existing statement text, to which later calls append.
        /// </summary>
        public MacroBuilder(string script)
        {
            _macro = new StringBuilder(script);
        }

        public MacroBuilder Activate(string dialog, string field)
        {
            return AppendMethodCall("Activate", dialog, field);
        }

        /// <summary>
        /// Delegates with an empty parameter and, through the next overload, the `main_frame`
        /// frame.
        /// </summary>
        public MacroBuilder Callback(string callback)
        {
            return Callback(callback, string.Empty);
        }

        public MacroBuilder Callback(string callback, string parameter)
        {
            return Callback(callback, parameter, "main_frame");
        }

        public MacroBuilder Callback(string callback, string parameter, string frame)
        {
            return AppendMethodCall("Callback", callback, parameter, frame);
        }

        public MacroBuilder CheckValue(string name, int value)
        {
            return AppendMethodCall("CheckValue", name, value);
        }

        public MacroBuilder CommandEnd()
        {
            return AppendMethodCall("CommandEnd");
        }

        public MacroBuilder CommandStart(string command, string parameter, string frame)
        {
            return AppendMethodCall("CommandStart", command, parameter, frame);
        }

        /// <summary>
        /// With no items, or a null array, nothing is appended and the builder is returned
        /// unchanged.
        /// </summary>
        public MacroBuilder FileSelection(params string[] items)
        {

            if (items == null || !items.Any())
                return this;

            this._macro.Append("akit.FileSelection(");

            for (var i = 0; i < items.Length; i++)
            {
                if (i > 0)
                    this._macro.Append(", ");
                // Backslashes are doubled because each path lands inside an ordinary C# string
                // literal in the generated script, so `C:\a` is written as `"C:\\a"`. A null item
                // yields an empty literal `""`.
                this._macro.Append('"').Append(items[i]?.Replace("\\", "\\\\")).Append('"');
            }

            this._macro.AppendLine(");");
            return this;
        }

        /// <summary>
        /// Like FileSelection, an empty or null item list appends nothing, not even the dialog and
        /// field.
        /// </summary>
        public MacroBuilder ListSelect(string dialog, string field, params string[] items)
        {
            if (items == null || !items.Any())
                return this;

            this._macro.AppendFormat("akit.ListSelect(\"{0}\", \"{1}\"", dialog, field);

            foreach (var item in items)
            {
                // Items are quoted as they are, with no backslash doubling.
                this._macro.Append(", ").Append('"').Append(item).Append('"');
            }

            this._macro.AppendLine(");");
            return this;
        }

        public MacroBuilder ModalDialog(int value)
        {
            return AppendMethodCall("ModalDialog", value);
        }

        public MacroBuilder MouseDown(string frame, string subframe, int x, int y, int modifier)
        {
            return AppendMethodCall("MouseDown", frame, subframe, x, y, modifier);
        }

        public MacroBuilder MouseUp(string frame, string subframe, int x, int y, int modifier)
        {
            return AppendMethodCall("MouseUp", frame, subframe, x, y, modifier);
        }

        public MacroBuilder PushButton(string button, string frame)
        {
            return AppendMethodCall("PushButton", button, frame);
        }

        /// <summary>
        /// Sets the document manager search box to `Type:=C AND Mark:=` followed by the given mark,
        /// for example `Type:=C AND Mark:=A12`.
        /// </summary>
        public MacroBuilder AddDrawings(string assemblyNumber)
        {
            _macro.Append(@"wpf.View(""DocumentManager.MainWindow"").Find(""AID_DOCMAN_SearchBox"").As.TextBox.SetText(""");
            _macro.Append("Type:=C AND ");
            _macro.Append("Mark:=" + assemblyNumber);
            _macro.AppendLine(@""");");

            return this;
        }
        /// <summary>
        /// Each mark is followed by ` OR `, so ["A1", "A2"] gives `Type:=C AND Mark:=A1 OR Mark:=A2
        /// OR `. An empty list gives `Type:=C AND `.
        /// </summary>
        public MacroBuilder AddDrawings(List<string> assemblyNumbers)
        {
            _macro.Append(@"wpf.View(""DocumentManager.MainWindow"").Find(""AID_DOCMAN_SearchBox"").As.TextBox.SetText(""");
            _macro.Append("Type:=C AND ");
            foreach (string assemblyNumber in assemblyNumbers)
            {
                _macro.Append("Mark:=" + assemblyNumber + " OR ");
            }
            _macro.AppendLine(@""");");

            return this;
        }
        /// <summary>
        /// Same layout as the list overload of AddDrawings but with `Type:=M`.
        /// </summary>
        public MacroBuilder AddMultiDrawings(List<string> assemblyNumbers)
        {
            _macro.Append(@"wpf.View(""DocumentManager.MainWindow"").Find(""AID_DOCMAN_SearchBox"").As.TextBox.SetText(""");
            _macro.Append("Type:=M AND ");
            foreach (string assemblyNumber in assemblyNumbers)
            {
                _macro.Append("Mark:=" + assemblyNumber + " OR ");
            }
            _macro.AppendLine(@""");");

            return this;
        }
        /// <summary>
        /// Writes an empty SetText argument, clearing the search box.
        /// </summary>
        public MacroBuilder EmptyDrawings()
        {
            _macro.Append(@"wpf.View(""DocumentManager.MainWindow"").Find(""AID_DOCMAN_SearchBox"").As.TextBox.SetText(""");
            _macro.Append("");
            _macro.AppendLine(@""");");

            return this;
        }
        public MacroBuilder CreateMultiDrawing()
        {
            // Uses Append rather than AppendLine, so the next statement starts on the same line.
            // The generated C# still compiles because the statement ends with a semicolon.
            _macro.Append(@"wpf.InvokeCommand(""CommandRepository"", ""Drawing.CreateMultiDrawing.FromSelectedDrawings.WithOriginalLayout"");");
            return this;
        }
        /// <summary>
        /// Targets the fixed frame `View_10 window_1`, so a view with that frame name must exist
        /// when the macro runs.
        /// </summary>
        public MacroBuilder OpenMoveCommand()
        {
            _macro.AppendLine(@"akit.Callback(""acmdMoveToDrawing"","""", ""View_10 window_1"");");
            return this;
        }
        /// <summary>
        /// Appends two `acmd_check_database` callbacks in sequence, first with parameter `1` and
        /// then with `XS_LIB_CORRECT`.
        /// </summary>
        public MacroBuilder RepairModel()
        {
            _macro.AppendLine(@"akit.Callback(""acmd_check_database"", ""1"", ""main_frame"");");     
            _macro.AppendLine(@"akit.Callback(""acmd_check_database"", ""XS_LIB_CORRECT"", ""main_frame"");");
            return this;
        }
        /// <summary>
        /// After the numbering callback, it presses the save button and then the warning OK button
        /// in the report dialog, in that order. Each step expects the dialog opened by the one
        /// before it.
        /// </summary>
        public MacroBuilder NumberModel()
        {
            _macro.AppendLine(@"akit.Callback(""acmd_partnumbers_all"", ""full"", ""main_frame"");");
            _macro.AppendLine(@"akit.PushButton(""xs_save_button"", ""xs_report"");");
            _macro.AppendLine(@"akit.PushButton(""warning_ok"", ""xs_report"");");
            return this;
        }
        public MacroBuilder HideSelected()
        {
            _macro.AppendLine(@"akit.Callback(""acmdHideSelectedObjects"", """", ""main_frame"");");
            return this;
        }
        public MacroBuilder ExplodeAssembly()
        {
            _macro.AppendLine(@"akit.Callback(""acmdExplodeSelectedObjectsAssembly"", """", ""main_frame"");");
            return this;
        }
        /// <summary>
        /// Opens the view properties of `View_01 window_1`, switches to the display tab, sets
        /// `sd_profile_text` to 0, then presses modify and the two OK buttons. Each step acts on a
        /// dialog opened by an earlier one, so the order cannot change.
        /// </summary>
        public MacroBuilder HideLabels()
        {
            _macro.AppendLine(@"akit.Callback(""acmd_display_selected_object_dialog"", """", ""View_01 window_1"");");
            _macro.AppendLine(@"akit.PushButton(""v1_show"", ""dia_view_dialog"");");
            _macro.AppendLine(@"akit.TabChange(""Modelling view setup"", ""Container_647"", ""Container_650"");");
            _macro.AppendLine(@"akit.ValueChange(""Modelling view setup"",""sd_profile_text"", ""0"");");
            _macro.AppendLine(@"akit.PushButton(""sd_modify"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.PushButton(""sd_ok"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.PushButton(""v1_ok"", ""dia_view_dialog"");");
            return this;
        }
        /// <summary>
        /// Removes rows 3, 2 and 1 of the selected-elements table in descending order. Removing the
        /// highest row first keeps the lower row numbers pointing at the same rows. It then adds
        /// row 1 of the available elements and sets the show-for value before applying.
        /// </summary>
        public MacroBuilder ShowAssemblyLabels()
        {
            _macro.AppendLine(@"akit.Callback(""acmd_display_selected_object_dialog"", """", ""View_01 window_1"");");
            _macro.AppendLine(@"akit.PushButton(""v1_show"", ""dia_view_dialog"");");
            _macro.AppendLine(@"akit.TabChange(""Modelling view setup"", ""Container_647"", ""Container_650"");");
            _macro.AppendLine(@"akit.TableSelect(""Modelling view setup"", ""SelectedElementsTable"",  new int[]{3});");
            _macro.AppendLine(@"akit.PushButton(""gr_remove_element"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.TableSelect(""Modelling view setup"", ""SelectedElementsTable"",  new int[]{2});");
            _macro.AppendLine(@"akit.PushButton(""gr_remove_element"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.TableSelect(""Modelling view setup"", ""SelectedElementsTable"",  new int[]{1});");
            _macro.AppendLine(@"akit.PushButton(""gr_remove_element"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.TableSelect(""Modelling view setup"", ""ElementsTable"",  new int[]{1});");
            _macro.AppendLine(@"akit.PushButton(""gr_add_element"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.ValueChange(""Modelling view setup"",""sd_profile_text_show_for"", ""64"");");
            _macro.AppendLine(@"akit.PushButton(""sd_modify"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.PushButton(""sd_ok"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.PushButton(""v1_ok"", ""dia_view_dialog"");");
            return this;
        }
        /// <summary>
        /// Follows the same sequence as ShowAssemblyLabels but adds row 8 of the available
        /// elements. That row opens a user-defined-attribute prompt, which is filled with
        /// `USERDEFINED.DET_NUMBER` and confirmed before the show-for value is set to 8.
        /// </summary>
        public MacroBuilder ShowDetailLabels()
        {
            _macro.AppendLine(@"akit.Callback(""acmd_display_selected_object_dialog"", """", ""View_01 window_1"");");
            _macro.AppendLine(@"akit.PushButton(""v1_show"", ""dia_view_dialog"");");
            _macro.AppendLine(@"akit.TabChange(""Modelling view setup"", ""Container_647"", ""Container_650"");");
            _macro.AppendLine(@"akit.TableSelect(""Modelling view setup"", ""SelectedElementsTable"",  new int[]{3});");
            _macro.AppendLine(@"akit.PushButton(""gr_remove_element"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.TableSelect(""Modelling view setup"", ""SelectedElementsTable"",  new int[]{2});");
            _macro.AppendLine(@"akit.PushButton(""gr_remove_element"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.TableSelect(""Modelling view setup"", ""SelectedElementsTable"",  new int[]{1});");
            _macro.AppendLine(@"akit.PushButton(""gr_remove_element"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.TableSelect(""Modelling view setup"", ""ElementsTable"",  new int[]{8});");
            _macro.AppendLine(@"akit.PushButton(""gr_add_element"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.ValueChange(""dia_part_label_user_defined_attribute"",""PartLabelText"", ""USERDEFINED.DET_NUMBER"");");
            _macro.AppendLine(@"akit.PushButton(""gr_mark_prompt_ok"", ""dia_part_label_user_defined_attribute"");");
            _macro.AppendLine(@"akit.ValueChange(""Modelling view setup"",""sd_profile_text_show_for"", ""8"");");
            _macro.AppendLine(@"akit.PushButton(""sd_modify"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.PushButton(""sd_ok"", ""Modelling view setup"");");
            _macro.AppendLine(@"akit.PushButton(""v1_ok"", ""dia_view_dialog"");");
            return this;
        }
        /// <summary>
        /// The rotate dialog opened here is the one used by SetRotateValue, PushRotateButton and
        /// PushRotateCancelButton, so this call should come first.
        /// </summary>
        public MacroBuilder OpenRotateCommand()
        {
            _macro.AppendLine(@"akit.Callback(""acmd_display_rotate_view_dialog"","""", ""View_10 window_1"");");
            return this;
        }
        public MacroBuilder SetRotateValue(string value)
        {
            // The value is placed between quotes exactly as given, for example "90" becomes
            // `akit.ValueChange("gr_rotate_view","gr_rotate_view_angle", "90");`.
            _macro.AppendLine(@"akit.ValueChange(""gr_rotate_view"",""gr_rotate_view_angle"", """ + value + @""");");
            return this;
        }
        public MacroBuilder PushRotateButton()
        {
            _macro.AppendLine(@"akit.PushButton(""gr_rotate_view_rotate"", ""gr_rotate_view"");");
            return this;
        }
        public MacroBuilder PushRotateCancelButton()
        {
            _macro.AppendLine(@"akit.PushButton(""gr_rotate_view_cancel"", ""gr_rotate_view"");");
            return this;
        }
        public MacroBuilder MoveSections()
        {
            _macro.AppendLine(@"akit.PushButton(""butMoveViewMove"", ""gr_MoveViewToDrawing"");");
            return this;
        }
        /// <summary>
        /// Unlike Callback, this always uses an empty parameter and the fixed frame `View_10
        /// window_1`.
        /// </summary>
        public MacroBuilder AddCallBack(string callback)
        {
            _macro.AppendLine(@"akit.Callback(""" + callback + @""","""", ""View_10 window_1"");");
            return this;
        }
        /// <summary>
        /// The three arguments are inserted verbatim between quotes. Despite the names, the first
        /// is the dialog and the second the field, matching ValueChange.
        /// </summary>
        public MacroBuilder AddValueChange(string callback, string viewName, string value)
        {
            _macro.AppendLine(@"akit.ValueChange(""" + callback + @""",""" + viewName + @""", """ + value + @""");");
            return this;
        }
        public MacroBuilder AddPushButton(string button, string viewName)
        {
            _macro.AppendLine(@"akit.PushButton(""" + button + @""", """ + viewName + @""");");
            return this;
        }
        /// <summary>
        /// Polls every 100 ms and stops as soon as no macro is running or the count runs out. The
        /// default of 10 waits at most about one second, and it returns without error if the macro
        /// is still running.
        /// </summary>
        public static void WaitForMacroToRun(int waitCount = 10)
        {
            while (Operation.IsMacroRunning() && waitCount > 0)
            {
                waitCount--;
                Thread.Sleep(100);
            }
        }
        public void Run()
        {
            Run(TeklaStructures.Connection);
        }

        /// <summary>
        /// A count of zero or less skips the wait, so the call returns right after the macro is
        /// started.
        /// </summary>
        public void Run(int waitCount)
        {
            Run(TeklaStructures.Connection);

            if (waitCount <= 0)
                return;

            WaitForMacroToRun(waitCount);
        }

        /// <summary>
        /// The connection argument is not consulted. The file is written and started the same way
        /// whatever is passed.
        /// </summary>
        public void Run(IConnection connection)
        {

            try
            {
                // Take the next rotating file name before writing, so consecutive runs use
                // different files.
                string macroName = GetMacroFileName();
                string macroDirectory = string.Empty;
                // The advanced option may list several directories separated by semicolons, and
                // only the first one receives the file. An empty option gives an empty directory,
                // so the file is written relative to the current directory.
                TeklaStructuresSettings.GetAdvancedOption("XS_MACRO_DIRECTORY", ref macroDirectory);
                string macroDirectoryTekla = macroDirectory.Split(';').First();
                string pathWithMacroName = Path.Combine(macroDirectoryTekla, macroName);

                File.WriteAllText(pathWithMacroName, $"#pragma warning disable 1633 // Unrecognized #pragma directive" + Environment.NewLine +
                    $"#pragma reference \"Tekla.Macros.Wpf.Runtime\"" + Environment.NewLine +
                    $"#pragma reference \"Tekla.Macros.Akit\"" + Environment.NewLine +
                    $"#pragma reference \"Tekla.Macros.Runtime\"" + Environment.NewLine +
                    $"#pragma warning restore 1633 // Unrecognized #pragma directive" + Environment.NewLine +
                      $"namespace UserMacros {{" + Environment.NewLine +
                      $"public sealed class Macro {{" + Environment.NewLine +
                      $"[Tekla.Macros.Runtime.MacroEntryPointAttribute()]" + Environment.NewLine +
                      $"public static void Run(Tekla.Macros.Runtime.IMacroRuntime runtime) {{" + Environment.NewLine +
                      $"Tekla.Macros.Wpf.Runtime.IWpfMacroHost wpf = runtime.Get<Tekla.Macros.Wpf.Runtime.IWpfMacroHost>();" + Environment.NewLine +
                      $"Tekla.Macros.Akit.IAkitScriptHost akit = runtime.Get<Tekla.Macros.Akit.IAkitScriptHost>();" + Environment.NewLine +
                        this._macro?.ToString() + Environment.NewLine +
                        $"}}" + Environment.NewLine +
                        $"}}" + Environment.NewLine +
                        $"}}");

                // The file sits directly in the macro directory, and the leading `..\` steps up
                // one level from the folder against which the name is resolved. If a drawing is
                // open, RunMacro adds `..\drawings\` as well, giving for example
                // `..\drawings\..\macro_05.cs`.
                RunMacro("..\\" + macroName);

            }
            catch (IOException e)
            {
                // Only IOException is caught here and shown in a message box with the exception
                // text. Any other exception from the settings lookup or the write propagates to
                // the caller.
                System.Windows.MessageBox.Show($"Fout bij schrijven naar pad + {e}");
            }
        }

        /// <summary>
        /// Run a macro in the Tekla Structures macro folder
        /// </summary>
        /// <param name="macroName">Filename or relative path starting from Tekla macro folder</param>
        public void RunMacro(string macroName)
        {
            Tekla.Structures.Model.Model model = new Tekla.Structures.Model.Model();
            var drawingHandler = new DrawingHandler();

            // With an active drawing, the name is prefixed so it resolves from the drawing macro
            // folder.
            if (drawingHandler.GetActiveDrawing() != null)
                macroName = @"..\drawings\" + macroName;

            // When the model connection is down, nothing runs and no error is reported.
            if (model.GetConnectionStatus())
            {
                // A bare name such as `macro_03` becomes `macro_03.cs`, while names that already
                // carry an extension are kept.
                if (!Path.HasExtension(macroName))
                {
                    macroName += ".cs";
                }
                // Unlike WaitForMacroToRun, this loop has no limit and blocks until the running
                // macro has finished.
                while (Operation.IsMacroRunning())
                {
                    System.Threading.Thread.Sleep(100);
                }
                Operation.RunMacro(macroName);
            }

        }

        public MacroBuilder TabChange(string dialog, string field, string item)
        {
            return AppendMethodCall("TabChange", dialog, field, item);
        }

        /// <summary>
        /// Indexes are appended unquoted, so TableSelect("d", "f", 3, 4) gives
        /// `akit.TableSelect("d", "f", 3, 4);`. With no indexes, the call still appears with only
        /// the dialog and field.
        /// </summary>
        public MacroBuilder TableSelect(string dialog, string field, params int[] items)
        {
            this._macro.AppendFormat("akit.TableSelect(\"{0}\", \"{1}\"", dialog, field);
            foreach (var item in items)
            {
                this._macro.Append(", ").Append(item);
            }
            this._macro.AppendLine(");");
            return this;
        }

        /// <summary>
        /// Returns only the statement body, without the header and wrapper that Run adds.
        /// </summary>
        public override string ToString()
        {
            return this._macro.ToString();
        }

        public MacroBuilder TreeSelect(string dialog, string field, string rowstring)
        {
            return AppendMethodCall("TreeSelect", dialog, field, rowstring);
        }

        public MacroBuilder ValueChange(string dialog, string field, string data)
        {
            return AppendMethodCall("ValueChange", dialog, field, data);
        }

        /// <summary>
        /// Validation throws before anything is appended, so a rejected call leaves the body
        /// unchanged. The same holds for the other WPF methods below.
        /// </summary>
        public MacroBuilder CloseWpfView(string viewName)
        {
            if (string.IsNullOrWhiteSpace(viewName))
                throw new ArgumentException("CustomMacroBuilder.WpfViewClose parameter invalid.");

            _macro.AppendFormat(@"wpf.View(""{0}"").As.Window.Close()", viewName);
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder SetWpfToggleButtonChecked(string viewName, IEnumerable<string> automationIds)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("CustomMacroBuilder.WpfSetToggleButtonChecked parameter(s) invalid.");

            // Several ids become separate quoted arguments of Find; see BuildAidListString.
            string aidList = BuildAidListString(automationIds);

            _macro.AppendFormat(@"wpf.View(""{0}"").Find(""{1}"").As.ToggleButton.State.SetChecked()", viewName, aidList);
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder SetWpfToggleButtonUnChecked(string viewName, IEnumerable<string> automationIds)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("CustomMacroBuilder.WpfSetToggleButtonUnChecked parameter(s) invalid.");

            string aidList = BuildAidListString(automationIds);

            _macro.AppendFormat(@"wpf.View(""{0}"").Find(""{1}"").As.ToggleButton.State.SetUnchecked()", viewName, aidList);
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder PushWpfButton(string viewName, string buttonAid)
        {
            return PushWpfButton(viewName, new string[] { buttonAid });
        }

        public MacroBuilder PushWpfButton(string viewName, IEnumerable<string> automationIds)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("CustomMacroBuilder.WpfPushButton parameter(s) invalid.");

            string aidList = BuildAidListString(automationIds);

            _macro.AppendFormat(@"wpf.View(""{0}"").Find(""{1}"").As.Button.Invoke()", viewName, aidList);
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder PushWpfDataGridColumnHeaderButton(string viewName, string buttonAid, bool emulateHoldingShiftKey)
        {
            return PushWpfDataGridColumnHeaderButton(viewName, new string[] { buttonAid }, emulateHoldingShiftKey);
        }

        public MacroBuilder PushWpfDataGridColumnHeaderButton(string viewName, IEnumerable<string> automationIds, bool emulateHoldingShiftKey)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("CustomMacroBuilder.PushWpfDataGridColumnHeaderButton parameter(s) invalid.");

            string aidList = BuildAidListString(automationIds);
            // With the flag set, the call becomes
            // `Invoke(Tekla.Macros.Runtime.ModifierKeys.Shift)`, otherwise `Invoke()`.
            string modifierKeys = emulateHoldingShiftKey ? "Tekla.Macros.Runtime.ModifierKeys.Shift" : string.Empty;

            _macro.AppendFormat(@"wpf.View(""{0}"").Find(""{1}"").As.Button.Invoke({2})", viewName, aidList, modifierKeys);
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder PushWpfContextMenuButton(string viewName, string contextMenuParentAid, string buttonAid)
        {
            return PushWpfContextMenuButton(viewName, new string[] { contextMenuParentAid }, new string[] { buttonAid });
        }

        /// <summary>
        /// The parent ids locate the element that owns the context menu, and the button ids are
        /// then searched within that menu.
        /// </summary>
        public MacroBuilder PushWpfContextMenuButton(string viewName, IEnumerable<string> contextMenuParentAids, IEnumerable<string> buttonAids)
        {
            if (string.IsNullOrWhiteSpace(viewName) || contextMenuParentAids == null || !contextMenuParentAids.Any() || buttonAids == null || !buttonAids.Any())
                throw new ArgumentException("CustomMacroBuilder.PushWpfContextMenuButton parameter(s) invalid.");

            string aidListParent = BuildAidListString(contextMenuParentAids);
            string aidListButton = BuildAidListString(buttonAids);

            _macro.AppendFormat(@"wpf.View(""{0}"").Find(""{1}"").As.ContextMenu.Find(""{2}"").As.Button.Invoke()", viewName, aidListParent, aidListButton);
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder SelectWpfListViewItemsByName(string viewName, IEnumerable<string> automationIds, IEnumerable<string> itemNames)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any() || itemNames == null || !itemNames.Any())
                throw new ArgumentException("CustomMacroBuilder.SelectWpfListViewItemsByName parameter(s) invalid.");

            // Every name is checked before anything is appended, so one blank name rejects the
            // whole call and leaves the body untouched.
            foreach (var itemName in itemNames)
            {
                if (string.IsNullOrWhiteSpace(itemName))
                    throw new ArgumentException("One or more CustomMacroBuilder.SelectWpfListViewItemsByName item names is null or whitespace.");
            }

            string aidList = BuildAidListString(automationIds);

            _macro.AppendFormat(@"wpf.View(""{0}"").Find(""{1}"").As.Selector.DoSelection.", 
                viewName, aidList);

            // Each name adds one chained `With`, so names A and B give
            // `.DoSelection.With("A").With("B").Invoke();`.
            foreach (var itemName in itemNames)
                _macro.AppendFormat(@"With(""{0}"").", itemName);

            _macro.Append(@"Invoke()");
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder SelectWpfDataGridRows(string viewName, IEnumerable<string> automationIds, IEnumerable<int> indexes)
        {
            // A null index sequence is not tested here. The LINQ Any call on it throws
            // ArgumentNullException instead of ArgumentException.
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any() || !indexes.Any())
                throw new ArgumentException("CustomMacroBuilder.SelectWpfDataGridRows view name, automation id or indexes parameter(s) invalid.");

            // Ranges are computed before appending, so the indexes [4, 5, 6, 9] give
            // `.NewSelection.WithRange(4, 3).With(9).Invoke();`.
            IList<Tuple<int, int>> ranges = ConvertToRanges(indexes);
            string aidList = BuildAidListString(automationIds);

            _macro.AppendFormat(@"wpf.View(""{0}"").Find(""{1}"").As.DataGrid.NewSelection.", viewName, aidList);

            foreach (var range in ranges)
            {
                int startIndex = range.Item1;
                int count = range.Item2;

                // A single-row range uses With(index), and a longer range uses WithRange(start,
                // count).
                if (count == 1)
                    _macro.AppendFormat("With({0}).", startIndex);
                else
                    _macro.AppendFormat("WithRange({0}, {1}).", startIndex, count);
            }

            _macro.Append(@"Invoke()");
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder SetWpfTextBoxText(string viewName, IEnumerable<string> automationIds, string text)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("CustomMacroBuilder.SetWpfTextBoxText parameter(s) invalid.");

            string aidList = BuildAidListString(automationIds);

            // The text is inserted without quotes, so the caller must pass a complete C#
            // expression, such as a quoted literal including its quotes.
            _macro.AppendFormat(@"wpf.View(""{0}"").Find(""{1}"").As.TextBox.SetText({2})", viewName, aidList, text);
            _macro.AppendLine(";");
            return this;
        }

        public MacroBuilder WpfCommandRepositoryCommand(string command)
        {
            if (string.IsNullOrWhiteSpace(command))
                throw new ArgumentException("CustomMacroBuilder.WpfCommandRepositoryCommand parameter is invalid.");

            _macro.AppendFormat(@"wpf.InvokeCommand(""CommandRepository"", ""{0}"")", command);
            _macro.AppendLine(";");
            return this;
        }

        /// <summary>
        /// On the first call it picks a random index from 0 to 31, and afterwards it advances by
        /// one and wraps. For example, a start of 30 gives `macro_30.cs`, then `macro_31.cs`, then
        /// `macro_00.cs`. The lock keeps concurrent callers from reading the same index.
        /// </summary>
        private static string GetMacroFileName()
        {
            lock (Random)
            {
                _tempFileIndex = (_tempFileIndex >= 0) ? ((_tempFileIndex + 1) % MAX_TEMP_FILES) : Random.Next(0, MAX_TEMP_FILES);
                return string.Format(FILE_NAME_FORMAT, _tempFileIndex);
            }
        }

        /// <summary>
        /// Joins with a closing quote, comma and opening quote because callers place the result
        /// inside `Find("{1}")`. The ids a and b become `a", "b`, which produces `Find("a", "b")`.
        /// A null input gives an empty string.
        /// </summary>
        private static string BuildAidListString(IEnumerable<string> automationIds)
        {
            if (automationIds == null)
                return string.Empty;
            return string.Join("\", \"", automationIds);
        }

        /// <summary>
        /// Shared writer for the simple `akit.` calls. For example, CheckValue("dia", 1) appends
        /// `akit.CheckValue("dia", 1);`. String arguments are quoted verbatim, and other values are
        /// appended through their text form without quotes.
        /// </summary>
        private MacroBuilder AppendMethodCall(string method, params object[] arguments)
        {
            this._macro.Append("akit.").Append(method).Append('(');
            for (var i = 0; i < arguments.Length; i++)
            {
                if (i > 0)
                    this._macro.Append(", ");
                if (arguments[i] is string)
                    this._macro.Append('"').Append(arguments[i]).Append('"');
                else
                    this._macro.Append(arguments[i]);
            }
            this._macro.AppendLine(");");
            return this;
        }

        /// <summary>
        /// Turns arbitrary indexes into (start, count) runs of consecutive values after removing
        /// duplicates and sorting. An empty input throws ArgumentException, and a null input throws
        /// from the LINQ call.
        /// </summary>
        public static IList<Tuple<int, int>> ConvertToRanges(IEnumerable<int> indexes)
        {
            if (!indexes.Any())
                throw new ArgumentException("CustomMacroBuilder.ConvertToRanges - no indexes specified.");

            List<Tuple<int, int>> ranges = new List<Tuple<int, int>>();
            List<int> uniqueOrderedIndexes = indexes.Distinct().ToList();
            uniqueOrderedIndexes.Sort();

            // A single distinct index returns early because the loop below starts at the second
            // element and would never record a range.
            if (uniqueOrderedIndexes.Count == 1) //one item edge case
            {
                ranges.Add(new Tuple<int, int>(uniqueOrderedIndexes[0], 1));
                return ranges;
            }

            // `currentIndex` marks the start of the open run and `currentConsecutiveIndex` its
            // last value so far. The run length is their difference plus one.
            int currentIndex = uniqueOrderedIndexes[0];
            int currentConsecutiveIndex = currentIndex;

            // Tracing [5, 1, 2, 3, 7, 8] sorted to [1, 2, 3, 5, 7, 8]: 2 and 3 extend the run, 5
            // closes (1, 3), 7 closes (5, 1), and 8 extends the run before the last-element check
            // adds (7, 2).
            for (int i = 1; i < uniqueOrderedIndexes.Count; i++)
            {
                int nextIndex = uniqueOrderedIndexes[i];

                if (nextIndex == currentConsecutiveIndex + 1) //In a consecutive row continue accumulating the consecutive rows until a broken consecutive row is detected.
                {
                    currentConsecutiveIndex = nextIndex;
                }
                else //Consecutive rows has been broken, add the consecutive rows which make up a range as a tuple.
                {
                    ranges.Add(new Tuple<int, int>(currentIndex, currentConsecutiveIndex - currentIndex + 1));
                    currentIndex = nextIndex;
                    currentConsecutiveIndex = nextIndex;
                }

                // The final check runs after either branch, so the last run is always recorded,
                // including a trailing single index such as 9 in [4, 5, 9].
                if (i == uniqueOrderedIndexes.Count - 1) //Add the final range of consecutive rows as a tuple.
                    ranges.Add(new Tuple<int, int>(currentIndex, currentConsecutiveIndex - currentIndex + 1));
            }

            return ranges;
        }
    }
}
