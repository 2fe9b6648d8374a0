/*
 * Runs the Excel, PUA and stage-program graphic exports through MainForm's menus and checks the
 * files they write. A DialogDriver stands in for the user at the file dialog, and its
 * RunDialogMessages collects any errors the export reports. Each test instance owns its own
 * temporary folder, which is created in the constructor and deleted in Dispose. The workbook is
 * checked through ReadWorkbook, which unzips the xlsx and resolves its sheets into rows of text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The Excel and PUA exports from MainForm's File menu and the graphic export of a stage program
	/// from its grid's context menu, each answering the file dialog as a user does.
	/// </summary>
	public class ExportsTests : IDisposable
	{
		private static readonly XNamespace main_ = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
		/// <summary>
		/// xUnit creates a new instance for each test, so every test writes into a folder of its
		/// own with a unique name.
		/// </summary>
		private readonly string folder_ = Path.Combine(Path.GetTempPath(), "vissig-exports-" + Guid.NewGuid().ToString("N"));

		public ExportsTests()
		{
			Directory.CreateDirectory(folder_);
		}

		public void Dispose()
		{
			Directory.Delete(folder_, true);
		}

		[Fact]
		public void ExcelExportWritesTheSignalControlIntoTheWorkbooksSheets()
		{
			string file = Path.Combine(folder_, "control.xlsx");
			using (TestFrame frame = CreateFrame())
			using (DialogDriver driver = new DialogDriver(frame.Form, file))
			{
				// The driver answers the save dialog with the given file. An empty message list
				// means the export reported no error.
				frame.ClickFileMenu("Excel export...");
				Assert.Empty(driver.RunDialogMessages);
			}

			Dictionary<string, List<string[]>> sheets = ReadWorkbook(file);
			// The expected names and order are the control, the groups, one sheet per group, the
			// matrix, the stages, one sheet per interstage and then the program.
			Assert.Equal(new[] { "Signal control", "Signal groups", "Signal group 1", "Signal group 2", "Signal group 3", "Signal group 4",
				"Intergreen matrix 1", "Stages", "1-2", "2-1", "Morning" }, sheets.Keys);
			Assert.Contains(sheets["Signal control"], row => row.Contains("Controller Frequency: 1"));
			Assert.Contains(sheets["Signal groups"], row => row.Take(2).SequenceEqual(new[] { "3", "K3" }));
			Assert.Contains(sheets["Intergreen matrix 1"], row => row.SequenceEqual(new[] { "2", "", "", "6", "3" }));
			Assert.Contains(sheets["Stages"], row => row.SequenceEqual(new[] { "1", "K1", "+", "-" }));
			Assert.Contains(sheets["Morning"], row => row.Contains("60"));
		}

		[Fact]
		public void StageProgramExportsAsPngAndSvgWithItsBars()
		{
			string png = Path.Combine(folder_, "program.png");
			string svg = Path.Combine(folder_, "program.svg");
			using (TestFrame frame = CreateFrame())
			using (DialogDriver driver = new DialogDriver(frame.Form))
			{
				EditStageProgramView view = frame.Open<EditStageProgramView>(1);
				DataGridView grid = TestFrame.Field<DataGridView>(view, "dataStageProgram_");
				// Only the file name differs between the two exports, so the format is expected to
				// follow its extension.
				foreach (string file in new[] { png, svg })
				{
					driver.FileNames = file;
					grid.ContextMenuStrip.Items["exportMenu"].PerformClick();
					// DoEvents finishes any work the export posted before the next file is chosen.
					Application.DoEvents();
				}
				Assert.Empty(driver.RunDialogMessages);
			}

			using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(png))
			{
				// the bars: green and red of the four signal groups
				int green = 0, red = 0;
				for (int x = 0; x < image.Width; x++)
				{
					for (int y = 0; y < image.Height; y++)
					{
						System.Drawing.Color pixel = image.GetPixel(x, y);
						green += pixel.G - pixel.R > 80 && pixel.G - pixel.B > 80 ? 1 : 0;
						red += pixel.R - pixel.G > 80 && pixel.R - pixel.B > 80 ? 1 : 0;
					}
				}
				Assert.True(green > 1000 && red > 1000, green + " green, " + red + " red pixels");
			}
			XDocument drawing = XDocument.Load(svg);
			Assert.Equal("svg", drawing.Root.Name.LocalName);
			// a bar piece per signal state (green, amber, red...) of each group, filled with the state's gradient
			Assert.True(drawing.Descendants().Count(e => e.Name.LocalName == "rect" && ((string)e.Attribute("fill") ?? "").StartsWith("url(#")) >= 12);
			// Only text elements that contain "K" are taken, which leaves the four group labels in
			// drawing order.
			Assert.Equal(new[] { "1 K1", "2 K2", "3 K3", "4 K4" }, drawing.Descendants().Where(e => e.Name.LocalName == "text" && e.Value.Contains("K")).Select(e => e.Value));
		}

		[Fact]
		public void PuaExportWritesTheSignalGroupsStagesAndInterstages()
		{
			string file = Path.Combine(folder_, "control.pua");
			using (TestFrame frame = CreateFrame())
			using (DialogDriver driver = new DialogDriver(frame.Form, file))
			{
				frame.ClickFileMenu("PUA export...");
				Assert.Empty(driver.RunDialogMessages);
			}

			string[] lines = File.ReadAllLines(file);
			Assert.Equal("$SIGNAL_GROUPS", lines[0]);
			Assert.Equal(new[] { "K1", "1", "K2", "2", "K3", "3", "K4", "4" }, lines.Skip(2).Take(4).SelectMany(Words));
			int stages = Array.IndexOf(lines, "$STAGES");
			// Two lines after the $STAGES header, a stage's row lists its green groups, and the
			// line after it lists the groups shown red.
			Assert.Equal(new[] { "stage_1", "K1", "K2" }, Words(lines[stages + 2]));
			Assert.Equal(new[] { "red", "K3", "K4" }, Words(lines[stages + 3]));
			Assert.Equal("stage_1", lines[Array.IndexOf(lines, "$STARTING_STAGE") + 2].Trim());
			Assert.Equal(2, lines.Count(line => line == "$INTERSTAGE"));
			Assert.Equal("$END", lines.Last());
		}

		[Fact]
		public void AnExportToAnUnwritablePathReportsTheErrorInTheRunDialog()
		{
			// An ordinary file is used as the parent directory, so any path below it cannot be
			// written.
			string blocker = Path.Combine(folder_, "file");
			File.WriteAllText(blocker, string.Empty);
			using (TestFrame frame = CreateFrame())
			using (DialogDriver driver = new DialogDriver(frame.Form, Path.Combine(blocker, "control.pua")))
			{
				frame.ClickFileMenu("PUA export...");
				Assert.StartsWith("An error occurred while exporting the PUA file: ", Assert.Single(driver.RunDialogMessages));

				// The test expects a path under /proc to be unwritable. Messages accumulate in the
				// driver, which is why the last one is checked.
				driver.FileNames = "/proc/control.xlsx";
				frame.ClickFileMenu("Excel export...");
				Assert.StartsWith("An error occurred while exporting the Excel workbook: ", driver.RunDialogMessages.Last());
			}
		}

		/// <summary>
		/// Signal groups K1..K4, K1 and K2 green in stage 1, K3 and K4 in stage 2, interstages 1-2 and 2-1,
		/// stage program 1 "Morning" of 60 s.
		/// </summary>
		private static TestFrame CreateFrame()
		{
			TestFrame frame = TestFrame.CreateWithTwoStages(PackageType.Full, true,
				new[] { 1, 3, 5 }, new[] { 1, 4, 4 }, new[] { 2, 3, 6 }, new[] { 2, 4, 3 }, new[] { 3, 1, 4 }, new[] { 3, 2, 5 }, new[] { 4, 1, 3 }, new[] { 4, 2, 4 });
			SignalControl signalControl = frame.SignalControl;
			Configuration configuration = frame.Form.Configuration;
			// Do returns whether the command succeeded. 60000 is the 60 s cycle, stored at 1000
			// per second.
			Assert.True(frame.Do(new AddStageProgramCommand(signalControl, configuration, 1, "Morning", 60000)));
			Assert.True(frame.Do(new InitializeStageProgramCommand(signalControl, configuration, frame.Form.UserConfiguration, 1,
				new List<SignalStatePair> { new SignalStatePair(1, 25000), new SignalStatePair(2, 55000) })));
			// The tree is refreshed so that the new program gets its node before a test opens
			// EditStageProgramView(1).
			frame.RefreshTree();
			return frame;
		}

		private static string[] Words(string line)
		{
			return line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// The sheets of a workbook by name, each as its rows of cell texts (shared strings resolved, gaps as "").
		/// </summary>
		private static Dictionary<string, List<string[]>> ReadWorkbook(string file)
		{
			Dictionary<string, List<string[]>> sheets = new Dictionary<string, List<string[]>>();
			using (ZipFile zip = new ZipFile(file))
			{
				// Each part is loaded straight from its zip entry, and the ZipFile stays open
				// until all sheets have been read.
				Func<string, XDocument> read = name => XDocument.Load(zip.GetInputStream(zip.GetEntry(name)));
				List<string> strings = read("xl/sharedStrings.xml").Root.Elements(main_ + "si").Select(si => si.Value).ToList();
				XNamespace relationships = "http://schemas.openxmlformats.org/package/2006/relationships";
				// The workbook names each sheet by a relationship id, and this map turns that id
				// into the sheet's part path below "xl/".
				Dictionary<string, string> targets = read("xl/_rels/workbook.xml.rels").Root.Elements(relationships + "Relationship")
					.ToDictionary(r => (string)r.Attribute("Id"), r => (string)r.Attribute("Target"));
				XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
				foreach (XElement sheet in read("xl/workbook.xml").Root.Element(main_ + "sheets").Elements(main_ + "sheet"))
				{
					List<string[]> rows = new List<string[]>();
					foreach (XElement row in read("xl/" + targets[(string)sheet.Attribute(r + "id")]).Descendants(main_ + "row"))
					{
						// A cell without a v element becomes "". A cell whose t is "s" holds an
						// index into the shared strings, so v = 3 yields strings[3]. Any other
						// cell gives its v text as it stands.
						rows.Add(row.Elements(main_ + "c").Select(c => c.Element(main_ + "v") == null ? string.Empty
							: (string)c.Attribute("t") == "s" ? strings[(int)c.Element(main_ + "v")] : c.Element(main_ + "v").Value).ToArray());
					}
					sheets.Add((string)sheet.Attribute("name"), rows);
				}
			}
			return sheets;
		}
	}
}
