/*
 * Renders a Character as a simple PDF sheet with PdfSharp. GenerateCharacterPDF installs a
 * process-wide font resolver once and then drives SheetWriter section by section. Each SheetWriter
 * call advances a shared vertical cursor and opens a new A4 page when a block would cross the
 * bottom margin. Footer must come last, because it stamps "page i of n" on every page and disposes
 * the open graphics. EngineResources lists and reads the assembly's embedded sheet resources, and
 * SystemFontResolver maps every requested face to one regular or one bold TrueType file found on
 * disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.utility;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace TCG_CS_Engine
{
    /// <summary>The engine's embedded resources (content and character sheets).</summary>
    public static class EngineResources
    {
        /// <summary>
        /// Manifest resource names are dotted paths, and every sheet resource sits under this
        /// prefix.
        /// </summary>
        public const string CharacterSheetsRoot = "TCG_CS_Engine.resources.CharacterSheets.";

        /// <summary>
        /// Each sheet is found through its thumbnail resource and returned with the
        /// ".thumbnail.png" suffix removed, for example "...CharacterSheets.FreeBasic", which is
        /// the root form GenerateCharacterPDF accepts.
        /// </summary>
        public static string[] CharacterSheets() =>
            typeof(EngineResources).Assembly.GetManifestResourceNames().Where(n => n.StartsWith(CharacterSheetsRoot) && n.EndsWith(".thumbnail.png"))
                .Select(n => n.Substring(0, n.Length - ".thumbnail.png".Length)).ToArray();

        /// <summary>
        /// Returns null when no resource has that name. Otherwise the whole stream is read as text.
        /// </summary>
        public static string ReadText(string name)
        {
            using (var s = typeof(EngineResources).Assembly.GetManifestResourceStream(name))
                return s == null ? null : new StreamReader(s).ReadToEnd();
        }
    }

    /// <summary>
    /// Loads TrueType files from the system font folders: DejaVu Sans (Linux package
    /// fonts-dejavu-core) when present, otherwise Arial or the first .ttf found.
    /// </summary>
    internal class SystemFontResolver : IFontResolver
    {
        /// <summary>
        /// Linux, per-user, macOS and Windows font locations. The constructor skips entries that
        /// are empty or do not exist on this machine.
        /// </summary>
        private static readonly string[] Folders =
        {
            "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
            "/Library/Fonts", "/System/Library/Fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
        };
        /// <summary>
        /// The order here sets preference across all folders: DejaVuSans.ttf wins over arial.ttf
        /// even if Arial sits in an earlier folder.
        /// </summary>
        private static readonly string[] Regular = { "DejaVuSans.ttf", "arial.ttf", "Arial.ttf", "LiberationSans-Regular.ttf" };
        private static readonly string[] Bold = { "DejaVuSans-Bold.ttf", "arialbd.ttf", "Arial Bold.ttf", "LiberationSans-Bold.ttf" };
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>();

        public SystemFontResolver()
        {
            // The search is recursive. A folder whose listing throws contributes no files instead
            // of failing construction.
            var all = Folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f))
                .SelectMany(f => { try { return Directory.GetFiles(f, "*.ttf", SearchOption.AllDirectories); } catch { return new string[0]; } }).ToList();
            // For each name in order, takes the first path whose file name matches exactly
            // (case-sensitive), and returns the first name that has a match.
            string Find(string[] names) => names.Select(n => all.FirstOrDefault(p => Path.GetFileName(p) == n)).FirstOrDefault(p => p != null);
            var regular = Find(Regular) ?? all.FirstOrDefault();
            // The exception escapes GenerateCharacterPDF before the resolver is assigned, so the
            // global resolver stays null and the next call tries again.
            if (regular == null) throw new InvalidOperationException("No TrueType font found (install e.g. fonts-dejavu-core).");
            _files["regular"] = regular;
            // Without a bold file, bold text is drawn in the regular face.
            _files["bold"] = Find(Bold) ?? regular;
        }

        /// <summary>
        /// Family name and italic are ignored, so every XFont resolves to one of the two keys
        /// stored in _files.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new FontResolverInfo(isBold ? "bold" : "regular");
        /// <summary>
        /// Unknown face names fall back to the regular file, and the font file is read from disk on
        /// each call.
        /// </summary>
        public byte[] GetFont(string faceName) => File.ReadAllBytes(_files.TryGetValue(faceName, out var f) ? f : _files["regular"]);
    }
}

namespace TCG_CS_Engine.com.torbelio.Traveller
{
    public static class PDFUtilities
    {
        /// <summary>
        /// Guards the check-and-set of the process-wide GlobalFontSettings.FontResolver, so
        /// concurrent calls create the resolver at most once.
        /// </summary>
        private static readonly object FontLock = new object();
        /// <summary>
        /// In points, used for all four edges. The footer sits at half this distance from the
        /// bottom.
        /// </summary>
        private const double Margin = 40;

        /// <summary>
        /// Writes the character to a PDF file using the sheet whose resource root is given (only
        /// the FreeBasic layout exists); jpg, when given, is the headshot (JPEG or PNG bytes).
        /// </summary>
        public static void GenerateCharacterPDF(string sheetResourceRoot, string file, Character character, byte[] jpg)
        {
            if (character == null) throw new ArgumentNullException(nameof(character));
            lock (FontLock)
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new SystemFontResolver();

            var doc = new PdfDocument();
            doc.Info.Title = character.Name + " - character sheet";
            var w = new SheetWriter(doc);
            // Keeps the text after the last dot, so "...CharacterSheets.FreeBasic" gives
            // "FreeBasic". A root without dots is used whole, because LastIndexOf returns -1. The
            // value appears only in the footer.
            string sheet = string.IsNullOrEmpty(sheetResourceRoot) ? "FreeBasic" : sheetResourceRoot.Substring(sheetResourceRoot.LastIndexOf('.') + 1);

            w.Title(character.Name ?? "Unnamed", jpg);
            // Null or empty parts are dropped before joining, so no extra separators appear. The
            // date uses GameDate.ToString, for example "Date 001-1105".
            w.Text(string.Join("   ", new[] { character.Race?.Name, character.Gender?.name, "Age " + character.Age, character.CurrentDate != null ? "Date " + character.CurrentDate : null }.Where(s => !string.IsNullOrEmpty(s))));
            if (character.HomeWorld != null) w.Text("Homeworld: " + character.HomeWorld.Name + " " + character.HomeWorld.UWP + (string.IsNullOrEmpty(character.HomeWorld.SectorName) ? "" : " (" + character.HomeWorld.SectorName + ")"));

            w.Heading("Characteristics");
            // Value 5, UninjuredValue 8 and augmentation +1 print as "Str  5/8 +1  (0)". The
            // modifier comes from the total of 6, and a zero modifier prints as "0" without a
            // sign.
            w.Columns(character.getAttributes().Select(a => a.Name + "  " + a.Value + (a.Injured ? "/" + a.UninjuredValue : "")
                + (a.TemporaryAugmentation != 0 ? " " + a.TemporaryAugmentation.ToString("+0;-0") : "") + "  (" + a.Modifier.ToString("+0;-0;0") + ")"), 3);

            w.Heading("Skills");
            // Only learned skills are listed (Level above int.MinValue), sorted by name. A
            // specialisation prints under its parent, for example "Melee (Unarmed)  0".
            w.Columns(character.Skills.Where(s => s.Level > int.MinValue).OrderBy(s => s.Name)
                .Select(s => (s.Parent != null ? s.Parent.Name + " (" + s.Name + ")" : s.Name) + "  " + s.Level), 2);
            if (character.Talents.Count > 0) { w.Heading("Talents"); w.Columns(character.Talents.Select(t => t.Name + "  " + t.Level), 2); }

            w.Heading("Careers");
            // Terms print in stored order as term + 1, and a rank appears only when it is above 0.
            foreach (var t in character.CareerHistory)
                w.Text("Term " + (t.term + 1) + ": " + t.careerName + (string.IsNullOrEmpty(t.specializationName) ? "" : " - " + t.specializationName)
                       + (string.IsNullOrEmpty(t.title) ? "" : ", " + t.title) + (t.rank > 0 ? ", rank " + t.rank : ""));

            w.Heading("Weapons");
            // Every carried weapon is listed, worn or not. Range is shown only for ranged weapons.
            foreach (var weapon in character.Equipment.OfType<IWeapon>())
                w.Text(weapon.Name + "   Damage " + Utility.GetDamageString(weapon) + (weapon is IRangedWeapon r ? "   Range " + r.RangeInMeters + " m" : "") + (string.IsNullOrEmpty(weapon.Traits) ? "" : "   " + weapon.Traits));
            w.Heading("Armour and equipment");
            // A set of the worn instance ids, used to mark each listed item.
            var worn = new HashSet<Guid>(character.EquippedIds);
            // Armour shows only its kinetic protection. Weight prints with up to two decimals, so
            // 2.5 gives "2.5" and 3 gives "3".
            foreach (var e in character.Equipment.Where(e => !(e is IWeapon)))
                w.Text(e.Name + (e is Armor a ? "   Protection +" + a.ProtectionKinetic : "") + "   " + e.Weight.ToString("0.##") + " kg" + (worn.Contains(e.InstanceID) ? "   (worn)" : ""));

            if (character.Contacts.Count > 0)
            {
                w.Heading("Allies, contacts, rivals and enemies");
                foreach (var c in character.Contacts) w.Text(c.Type + ": " + c.Name + (string.IsNullOrEmpty(c.Location) ? "" : " (" + c.Location + ")"));
            }
            w.Heading("Finances");
            w.Text("Credits " + Utility.formatCost(character.Credits) + "   Pension " + Utility.formatCost(character.Pension) + "   Debt " + Utility.formatCost(character.Debt));
            if (!string.IsNullOrWhiteSpace(character.Notes)) { w.Heading("Notes"); w.Text(character.Notes); }
            // Must be the last writer call: it numbers pages with the final count and disposes the
            // current graphics.
            w.Footer(sheet);

            // Creates the target folder when it is missing. GetDirectoryName returns null for a
            // root path, hence the check.
            var dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            doc.Save(file);
        }

        /// <summary>Flows text down A4 pages, starting a new page when one is full.</summary>
        private class SheetWriter
        {
            private readonly PdfDocument _doc;
            private XGraphics _g;
            /// <summary>
            /// _y is the cursor from the page top in points; _width and _height come from the
            /// current page.
            /// </summary>
            private double _y, _width, _height;
            /// <summary>
            /// Each font is named "Sans", and SystemFontResolver resolves it to its regular or bold
            /// file.
            /// </summary>
            private readonly XFont _body = new XFont("Sans", 10), _bold = new XFont("Sans", 12, XFontStyleEx.Bold), _title = new XFont("Sans", 20, XFontStyleEx.Bold);

            public SheetWriter(PdfDocument doc) { _doc = doc; NewPage(); }

            /// <summary>
            /// Disposes the previous page's graphics before opening the next, so only one XGraphics
            /// is drawn to at a time, then resets the cursor to the top margin.
            /// </summary>
            private void NewPage()
            {
                _g?.Dispose();
                var page = _doc.AddPage();
                page.Size = PdfSharp.PageSize.A4;
                _g = XGraphics.FromPdfPage(page);
                _width = page.Width.Point; _height = page.Height.Point;
                _y = Margin;
            }

            /// <summary>
            /// Starts a new page when a block of height h would cross the bottom margin. On A4
            /// (about 842 points high) content may reach y + h of about 802.
            /// </summary>
            private void Room(double h) { if (_y + h > _height - Margin) NewPage(); }

            /// <summary>
            /// The name's box leaves 110 points on the right for the headshot. The cursor advances
            /// only 30 points whether or not an image is drawn.
            /// </summary>
            public void Title(string name, byte[] image)
            {
                double top = _y;
                _g.DrawString(name, _title, XBrushes.Black, new XRect(Margin, _y, _width - 2 * Margin - 110, 26), XStringFormats.TopLeft);
                _y += 30;
                if (image != null && image.Length > 0)
                {
                    // Unreadable image bytes log a warning, and the sheet is still produced
                    // without the headshot.
                    try
                    {
                        using (var img = XImage.FromStream(new MemoryStream(image)))
                        {
                            // The height is fixed at 100 points and the width follows the aspect
                            // ratio, so a 300×400-pixel image is drawn 75 points wide. Math.Max
                            // avoids dividing by a zero height.
                            double h = 100, w = h * img.PixelWidth / Math.Max(1, img.PixelHeight);
                            _g.DrawImage(img, _width - Margin - w, top, w, h);
                        }
                    }
                    catch (Exception e) { EngineLog.Warning("PDF headshot skipped: " + e.Message); }
                }
            }

            public void Heading(string text)
            {
                // Asks for 40 points although the heading uses 28, so a heading near the bottom
                // moves to the next page with some room beneath it.
                Room(40);
                _y += 8;
                // The point overload places text by baseline, so +12 sets the 12-point heading
                // inside the 16-point step below.
                _g.DrawString(text, _bold, XBrushes.Black, Margin, _y + 12);
                _y += 16;
                _g.DrawLine(XPens.Gray, Margin, _y, _width - Margin, _y);
                _y += 4;
            }

            public void Text(string text)
            {
                // Null text prints as one empty line, which still advances the cursor by 14
                // points.
                foreach (var line in Wrap(text ?? string.Empty, _width - 2 * Margin))
                {
                    Room(14);
                    _g.DrawString(line, _body, XBrushes.Black, Margin, _y + 10);
                    _y += 14;
                }
            }

            /// <summary>
            /// Cells fill row by row, so with 3 columns items 0–2 form the first row. On A4 each
            /// column is about 172 points wide, and the last 6 points of each are left as a gap.
            /// </summary>
            public void Columns(IEnumerable<string> items, int columns)
            {
                var list = items.ToList();
                double colWidth = (_width - 2 * Margin) / columns;
                for (int i = 0; i < list.Count; i += columns)
                {
                    Room(14);
                    for (int c = 0; c < columns && i + c < list.Count; c++)
                        _g.DrawString(list[i + c], _body, XBrushes.Black, new XRect(Margin + c * colWidth, _y, colWidth - 6, 14), XStringFormats.TopLeft);
                    _y += 14;
                }
            }

            public void Footer(string sheet)
            {
                // Pages drawn earlier get a fresh XGraphics that is disposed afterwards. The last
                // page reuses the graphics that is still open on it.
                for (int i = 0; i < _doc.PageCount; i++)
                {
                    var g = i == _doc.PageCount - 1 ? _g : XGraphics.FromPdfPage(_doc.Pages[i]);
                    g.DrawString(sheet + " sheet - page " + (i + 1) + " of " + _doc.PageCount, _body, XBrushes.Gray, Margin, _height - Margin / 2);
                    if (g != _g) g.Dispose();
                }
                // Nothing can be drawn after this.
                _g.Dispose();
            }

            /// <summary>
            /// Carriage returns are dropped and each newline starts a paragraph. Words are added
            /// greedily while the measured width fits. A word wider than the line is emitted alone,
            /// unbroken, and an empty paragraph yields one empty line.
            /// </summary>
            private IEnumerable<string> Wrap(string text, double width)
            {
                foreach (var para in text.Replace("\r", "").Split('\n'))
                {
                    var line = "";
                    foreach (var word in para.Split(' '))
                    {
                        var next = line.Length == 0 ? word : line + " " + word;
                        // The line.Length check makes sure the first word of a line is always
                        // placed, even when it alone is too wide.
                        if (line.Length > 0 && _g.MeasureString(next, _body).Width > width) { yield return line; line = word; }
                        else line = next;
                    }
                    yield return line;
                }
            }
        }
    }
}
