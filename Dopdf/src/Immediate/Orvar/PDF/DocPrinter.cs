/*
 * Builds PDF test reports for one patient with iTextSharp, with one public entry method for each
 * of the four result helper types. Each entry method first stores the patient and the helper in
 * public fields. It then builds the file name from the helper's untouched date and makes or reuses
 * a folder for the patient under the base directory. Next it cuts the helper's date to ten
 * characters and writes a Letter-size document in sections: a title with two logos, patient data,
 * a results summary, extra indicators and a version footer; the Surreality report also adds a
 * table of answers, one row per stimulus. The section methods take only the open Document and read
 * their data from the stored fields, so they depend on the entry method having set those fields
 * first. Most sections are four-column tables whose data rows pair a two-column label cell with a
 * two-column value cell.
 */
using Dopdf.TemporaryHelpers;
using Immediate.Orvar.Data.DataObjects;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NLog;
using System;
using System.IO;

namespace Immediate.Orvar.PDF
{
    /// <summary>
    /// One instance serves one report at a time: every entry method overwrites the shared current
    /// fields before building, so two reports built at the same moment on one instance would read
    /// each other's data.
    /// </summary>
    public class DocPrinter
    {
        /// <summary>
        /// Set by every entry method and read only by PatientDisplay, which prints the name,
        /// surname, PESEL, birthday and address taken from it.
        /// </summary>
        public Patient currentPatient;
        /// <summary>
        /// Holds the same helper object passed to DotResultsPdf, whose date field that method
        /// shortens in place before DotResultSummary prints it.
        /// </summary>
        public DotResultHelper currentDotResults;
        /// <summary>
        /// Read by SurrealityResultSummary, SurrealityBonusInfo and the answer loop in
        /// SurrealityResultsPdf; it is the caller's helper, so the date truncation done for the
        /// report is also visible to the caller afterwards.
        /// </summary>
        public SurrealityResultHelper currentSurrealityResults;
        /// <summary>
        /// Read by ConstantMonitorResultSummary and ConstantMonitorBonusInfo after
        /// ConstantMonitorResultsPdf assigns it.
        /// </summary>
        public ConstantMonitorResultHelper currentConstantMonitorResults;
        /// <summary>
        /// Read by SquaresResultSummary and SquaresBonusInfo after SquaresResultsPdf assigns it.
        /// </summary>
        public SquaresResultHelper currentSquaresResults;
        /// <summary>
        /// Base path that CreateDirectory joins by plain string concatenation, not Path.Combine. It
        /// must therefore end with a path separator, or the patient folder name is glued onto the
        /// last folder name.
        /// </summary>
        private String directory;
        /// <summary>
        /// Small font for labels and values, standard font for section headings and spacing lines,
        /// large bold font for the report title. All three use the Cp1257 encoding, in which the
        /// Polish letters in the labels, such as ł, ó and ż, must be representable.
        /// </summary>
        private iTextSharp.text.Font smallFont = iTextSharp.text.FontFactory.GetFont("Helvetica", "Cp1257", 10, iTextSharp.text.Font.NORMAL);
        private iTextSharp.text.Font standardFont = iTextSharp.text.FontFactory.GetFont("Helvetica", "Cp1257", 14, iTextSharp.text.Font.NORMAL);
        private iTextSharp.text.Font largeFont = iTextSharp.text.FontFactory.GetFont("Helvetica", "Cp1257", 18, iTextSharp.text.Font.BOLD);

        /// <summary>
        /// Only remembers the base path; no folder or file is touched until an entry method runs.
        /// </summary>
        public DocPrinter(String directory_)
        {
            directory = directory_;
        }

        /// <summary>
        /// Writes the Surreality report. Steps run in order: store state, name the file from the
        /// raw date, prepare the folder, shorten the date, then open the document and add the
        /// title, patient data, summary, extra indicators, answer table and footer. Unlike the
        /// other entry methods, it logs each stage and on any exception logs the error and rethrows
        /// it to the caller.
        /// </summary>
        public void SurrealityResultsPdf(SurrealityResultHelper SRHelper, Patient patient, PatientAge age, String version)
        {
            try
            {
                // The fields must be set before any section method runs, because those methods
                // read the helper and patient only from the fields.
                log.Trace("Surreality Results PDF Printer Started");
                currentSurrealityResults = SRHelper;
                currentPatient = patient;

                //Create the name for the document
                String directoryName = "Niedorzeczność";
                // The name is built before transformDate changes SRHelper.date, so the file name
                // carries the full date string while the printed report shows only its first ten
                // characters.
                String name = CreateName(directoryName, SRHelper.date);
                // On failure CreateDirectory logs and returns null; Path.Combine then throws
                // ArgumentNullException, which reaches the catch below and is rethrown.
                String pathToPatientDirectory = CreateDirectory(patient);

                //Sets up the path to the file
                log.Trace("Final Filename creation");
                // The file lands in the patient folder as "<date> Niedorzeczność.pdf"; right after
                // this, the helper's date is replaced by its first ten characters for display.
                String path = Path.Combine(pathToPatientDirectory, name);

                //Transform the date into a simpler form
                SRHelper.date = transformDate(SRHelper.date);

                //Openning the document
                log.Trace("Setting up document");
                // The writer is bound to the document before Open so that everything added later
                // is written into the file stream. FileMode.Create overwrites an existing report
                // that has the same date and test name.
                Document doc = new Document();
                PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
                // Margins and page size are set before Open, so they already apply to the first
                // page.
                doc.SetMargins(50, 50, 50, 50);
                doc.SetPageSize(new iTextSharp.text.Rectangle(PageSize.Letter.Width, PageSize.Letter.Height));

                log.Trace("Opening Document");
                // Sections below are added in page order; each one is a separate table appended
                // after the previous content.
                doc.Open();
                //Test name
                TitleTable(doc, "Test Niedorzeczności");

                //Write the patient details 
                PatientDisplay(doc, age);

                //Write the test summary
                SurrealityResultSummary(doc);

                // The summary and the extra-indicators methods catch their own exceptions. A
                // failure there leaves that section out but still produces the rest of the report.
                SurrealityBonusInfo(doc);

                //Create a table with 3 columns
                PdfPTable table = new PdfPTable(3);
                // Three equal columns: stimulus description, expected answer and the subject's
                // answer. The first row added is the header row.
                table.DefaultCell.Border = Rectangle.NO_BORDER;
                table.WidthPercentage = 100;

                //Create 3 Cells and write the names for the columns
                PdfPCell cell1 = new PdfPCell();
                PdfPCell cell2 = new PdfPCell();
                PdfPCell cell3 = new PdfPCell();

                // Header labels in the small font, one per column, matching the order in which
                // each answer row fills its cells.
                Paragraph p1 = new Paragraph("Bodziec", smallFont);
                Paragraph p2 = new Paragraph("Poprawna odpowiedź", smallFont);
                Paragraph p3 = new Paragraph("Odpowiedź badanego", smallFont);
                cell1.AddElement(p1);
                cell2.AddElement(p2);
                cell3.AddElement(p3);

                table.AddCell(cell1);
                table.AddCell(cell2);
                table.AddCell(cell3);

                //This loop runs through all items of the list of answers and writes its values to the cells then adds them into the table.
                log.Trace("Table Creation Started");
                // Index i ties three sources together: results[i], getPictureName(i) and
                // getCorrectAnswer(i). The result list must therefore follow the fixed stimulus
                // order. Example: i = 3 yields "10-2=3", expected "-" and whatever results[3]
                // formats to. Any index above 39 gets empty description and expected cells, while
                // its answer is still printed.
                for(int i = 0; i < currentSurrealityResults.results.Count; i++)
                {
                    PdfPCell answcell1 = new PdfPCell();
                    PdfPCell answcell2 = new PdfPCell();
                    PdfPCell answcell3 = new PdfPCell();

                    //These are the description of the pictures
                    String description = String.Format("{0}", getPictureName(i));
                    
                    //In this part the writing process, and the writing of the correct answer occurs
                    //it is the reason the whole thing is done in separate cells
                    Paragraph pictd = new Paragraph(description, smallFont);
                    // The expected answer comes from the fixed table in getCorrectAnswer, not from
                    // the result helper, so it is independent of what was recorded.
                    String correct = String.Format("{0}", getCorrectAnswer(i));
                    Paragraph correctp = new Paragraph(correct, smallFont);
                    // Each stored answer is rendered through String.Format, so a null entry prints
                    // as an empty cell instead of failing.
                    String answer = String.Format("{0}", currentSurrealityResults.results[i]);
                    Paragraph Answerp = new Paragraph(answer, smallFont);

                    answcell1.AddElement(pictd);
                    answcell2.AddElement(correctp);
                    answcell3.AddElement(Answerp);

                    //Add the cells with correct values to table
                    table.AddCell(answcell1);
                    table.AddCell(answcell2);
                    table.AddCell(answcell3);
                }

                log.Trace("Adding table to document");
                // The answer table is added after the summary and the indicators, so it appears
                // below them and may run onto further pages.
                doc.Add(table);

                //Adds the footer to the document
                Footer(doc, version);

                //Closes the document
                log.Trace("Closing Document");
                // Closing finishes the PDF structure in the file. If it is skipped, the file on
                // disk is not a complete PDF.
                doc.Close();
                log.Trace("Creation Succeded");
            }
            catch (Exception e)
            {
                log.Error("Surreality Results PDF Printer FAILED", e);
                // The bare throw keeps the original stack trace; the error is both logged here and
                // passed up to the caller.
                throw;
            }
        }

        /// <summary>
        /// Maps a stimulus index from 0 to 39 to its fixed description text. There is no default
        /// case, so any other index, negative ones included, returns an empty string. The order
        /// must stay aligned with getCorrectAnswer and with the order of the recorded results.
        /// </summary>
        public String getPictureName(int i)
        {
            try
            {
                log.Trace("Get Picture Name Called");
                String description = "";
                // Example: i = 2 returns "4+4=8" and i = 5 returns "drzewo z rybami"; the
                // arithmetic entries are shown as equations exactly as written here.
                switch (i)
                {
                    case 0:
                        description = "kot z rogami";
                        break;
                    case 1:
                        description = "krowa";
                        break;
                    case 2:
                        description = "4+4=8";
                        break;
                    case 3:
                        description = "10-2=3";
                        break;
                    case 4:
                        description = "kwiat";
                        break;
                    case 5:
                        description = "drzewo z rybami";
                        break;
                    case 6:
                        description = "3-1=1";
                        break;
                    case 7:
                        description = "kwiat z butami";
                        break;
                    case 8:
                        description = "mucha ze skrzydłami motyla";
                        break;
                    case 9:
                        description = "samolot";
                        break;
                    case 10:
                        description = "kobieta";
                        break;
                    case 11:
                        description = "dom z oczami";
                        break;
                    case 12:
                        description = "zebra";
                        break;
                    case 13:
                        description = "człowiek z trąbą";
                        break;
                    case 14:
                        description = "pies z ryjem";
                        break;
                    case 15:
                        description = "rower";
                        break;
                    case 16:
                        description = "motyl";
                        break;
                    case 17:
                        description = "2-2=8";
                        break;
                    case 18:
                        description = "rower z kwadratowymi kołami";
                        break;
                    case 19:
                        description = "ryba z nogami";
                        break;
                    case 20:
                        description = "2-1=1";
                        break;
                    case 21:
                        description = "5+5=10";
                        break;
                    case 22:
                        description = "8-2=3";
                        break;
                    case 23:
                        description = "mężczyzna";
                        break;
                    case 24:
                        description = "kobieta ze skrzydłami motyla";
                        break;
                    case 25:
                        description = "koń";
                        break;
                    case 26:
                        description = "3+1=3";
                        break;
                    case 27:
                        description = "3+2=8";
                        break;
                    case 28:
                        description = "pies";
                        break;
                    case 29:
                        description = "kobieta z uszami psa";
                        break;
                    case 30:
                        description = "helikopter ze skrzydłami";
                        break;
                    case 31:
                        description = "odkurzacz z trąbą słonia";
                        break;
                    case 32:
                        description = "3+3=10";
                        break;
                    case 33:
                        description = "2+2=10";
                        break;
                    case 34:
                        description = "4+4=10";
                        break;
                    case 35:
                        description = "1+1=2";
                        break;
                    case 36:
                        description = "kot";
                        break;
                    case 37:
                        description = "2+2=4";
                        break;
                    case 38:
                        description = "drzewo";
                        break;
                    case 39:
                        description = "kot z ryjem";
                        break;

                }
                // Returns the text chosen by the switch, or the empty starting value when no case
                // matched.
                return description;
            }
            catch (Exception eee)
            {
                log.Error("Get Picture Name Failed", eee);
                // On an exception it returns an empty string, so the table cell stays blank
                // instead of stopping the report.
                return "";
            }
        }

        /// <summary>
        /// Returns "+" or "-" as the expected response for a stimulus index from 0 to 39, and an
        /// empty string for any other index. For the equation stimuli, "+" appears exactly where
        /// the equation holds: index 2 ("4+4=8") gives "+", index 3 ("10-2=3") gives "-" and index
        /// 35 ("1+1=2") gives "+". Edits must keep each index paired with the same index in
        /// getPictureName.
        /// </summary>
        public String getCorrectAnswer(int i)
        {
            try
            {
                log.Trace("Get Correct Answer called");
                String correct = "";
                // Example: i = 1 returns "+" and i = 0 returns "-"; an index outside 0 to 39 falls
                // through every case and keeps "".
                switch (i)
                {
                    case 0:
                        correct = "-";
                        break;
                    case 1:
                        correct = "+";
                        break;
                    case 2:
                        correct = "+";
                        break;
                    case 3:
                        correct = "-";
                        break;
                    case 4:
                        correct = "+";
                        break;
                    case 5:
                        correct = "-";
                        break;
                    case 6:
                        correct = "-";
                        break;
                    case 7:
                        correct = "-";
                        break;
                    case 8:
                        correct = "-";
                        break;
                    case 9:
                        correct = "-";
                        break;
                    case 10:
                        correct = "+";
                        break;
                    case 11:
                        correct = "-";
                        break;
                    case 12:
                        correct = "+";
                        break;
                    case 13:
                        correct = "-";
                        break;
                    case 14:
                        correct = "-";
                        break;
                    case 15:
                        correct = "+";
                        break;
                    case 16:
                        correct = "+";
                        break;
                    case 17:
                        correct = "-";
                        break;
                    case 18:
                        correct = "-";
                        break;
                    case 19:
                        correct = "-";
                        break;
                    case 20:
                        correct = "+";
                        break;
                    case 21:
                        correct = "+";
                        break;
                    case 22:
                        correct = "-";
                        break;
                    case 23:
                        correct = "+";
                        break;
                    case 24:
                        correct = "-";
                        break;
                    case 25:
                        correct = "+";
                        break;
                    case 26:
                        correct = "-";
                        break;
                    case 27:
                        correct = "-";
                        break;
                    case 28:
                        correct = "+";
                        break;
                    case 29:
                        correct = "-";
                        break;
                    case 30:
                        correct = "-";
                        break;
                    case 31:
                        correct = "-";
                        break;
                    case 32:
                        correct = "-";
                        break;
                    case 33:
                        correct = "-";
                        break;
                    case 34:
                        correct = "-";
                        break;
                    case 35:
                        correct = "+";
                        break;
                    case 36:
                        correct = "+";
                        break;
                    case 37:
                        correct = "+";
                        break;
                    case 38:
                        correct = "+";
                        break;
                    case 39:
                        correct = "-";
                        break;

                }
                // Because no default case exists, the empty initial value doubles as the answer
                // for unknown indices.
                return correct;
            }
            catch (Exception eee)
            {
                log.Error("Get Correct Answer failed", eee);
                return "";
            }
        }

        /// <summary>
        /// Adds the extra-indicators block: a heading row, then three label/value rows for average
        /// answer time, average correct-answer time and average wrong-answer time. The last row
        /// carries a bottom line and padding that separate it from the next section. All values
        /// come from currentSurrealityResults, so the entry method must have set it.
        /// </summary>
        public void SurrealityBonusInfo(Document doc)
        {
            try
            {
                //This function creates a table with the average answer times
                log.Trace("Surreality Result Bonus Info Table Started");
                PdfPTable table = new PdfPTable(4);
                table.DefaultCell.Border = Rectangle.NO_BORDER;
                table.WidthPercentage = 100;

                PdfPCell tlcell = new PdfPCell();
                PdfPCell emcell = new PdfPCell();
                // With bottom, right and left widths at zero, only the top border of this spacer
                // stays visible. Placed in the first and fourth columns, it extends the heading's
                // top line across the full width.
                emcell.BorderWidthBottom = 0;
                emcell.BorderWidthRight = 0;
                emcell.BorderWidthLeft = 0;
                // A span of 2 between the two one-column spacers makes the heading row total
                // exactly four columns (1 + 2 + 1).
                tlcell.Colspan = 2;
                Paragraph tlcell11 = new Paragraph("Wskaźniki dodatkowe:", standardFont);
                tlcell.AddElement(tlcell11);
                tlcell.BorderWidthBottom = 0;
                tlcell.BorderWidthRight = 0;
                tlcell.BorderWidthLeft = 0;

                log.Trace("Adding cells to table");
                // The same spacer cell is added on both sides of the heading so both outer columns
                // look identical.
                table.AddCell(emcell);
                table.AddCell(tlcell);
                table.AddCell(emcell);

                emcell.BorderWidthTop = 0;
                PdfPCell clcell = new PdfPCell();
                PdfPCell crcell = new PdfPCell();
                PdfPCell pitlcell = new PdfPCell();
                PdfPCell pitrcell = new PdfPCell();

                Paragraph clcell1 = new Paragraph("Czas średni odpowiedzi:", smallFont);
                Paragraph pilcell2 = new Paragraph("Czas średni poprawnej odpowiedzi:", smallFont);
                // The averages are printed through String.Format, so whatever type they have shows
                // in its default string form, and null shows as empty.
                String averTime = String.Format("{0}", currentSurrealityResults.averageTime);
                String averCorrTime = String.Format("{0}", currentSurrealityResults.averageCorrectTime);
                Paragraph crcell1 = new Paragraph(averTime, smallFont);
                Paragraph pirlcell2 = new Paragraph(averCorrTime, smallFont);

                crcell.AddElement(crcell1);
                pitrcell.AddElement(pirlcell2);
                clcell.AddElement(pilcell2);
                pitlcell.AddElement(clcell1);
                // A zero BorderWidth hides every border, so the middle label/value rows appear as
                // plain text with no grid.
                crcell.BorderWidth = 0;
                pitrcell.BorderWidth = 0;
                pitlcell.BorderWidth = 0;
                clcell.BorderWidth = 0;
                // Each label and each value spans two columns, so one label/value pair fills
                // exactly one four-column row.
                crcell.Colspan = 2;

                pitrcell.Colspan = 2;
                pitlcell.Colspan = 2;
                clcell.Colspan = 2;

                // Cells are added label first, then value. pitlcell holds the average-time label
                // and crcell its value, while clcell and pitrcell carry the correct-answer-time
                // pair, so the order of these AddCell calls decides which value sits next to which
                // label.
                table.AddCell(pitlcell);
                table.AddCell(crcell);

                table.AddCell(clcell);
                table.AddCell(pitrcell);

                PdfPCell relcell = new PdfPCell();
                PdfPCell rercell = new PdfPCell();
                String averWrongTime = String.Format("{0}", currentSurrealityResults.averageWrongTime);
                Paragraph relcell1 = new Paragraph(averWrongTime, smallFont);
                Paragraph rercell2 = new Paragraph("Czas średni błędnej odpowiedzi:", smallFont);
                relcell.AddElement(relcell1);
                relcell.BorderWidth = 0;
                rercell.AddElement(rercell2);
                rercell.BorderWidth = 0;
                // Only the final row gets a width-1 bottom line, and its value cell also gets 15
                // units of bottom padding, which closes the block visually.
                rercell.BorderWidthBottom = 1;
                relcell.BorderWidthBottom = 1;
                relcell.PaddingBottom = 15;
                rercell.Colspan = 2;
                relcell.Colspan = 2;
                table.AddCell(rercell);
                table.AddCell(relcell);

                log.Trace("Adding table to document");
                // The table is appended at the current position, after the summary that the entry
                // method added just before.
                doc.Add(table);
                log.Trace("Surreality Result Bonus info table success");
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so the Surreality report continues without
                // this block.
                log.Error("Surreality Result Bonus Info Table Failed", e);
            }
        }

        /// <summary>
        /// Adds the results block: a heading row, then label/value rows for the test date, elapsed
        /// time, correct answer count and wrong answer count. The date is the ten-character form,
        /// because SurrealityResultsPdf shortens it before calling this method.
        /// </summary>
        public void SurrealityResultSummary(Document doc)
        {
            try
            {
                log.Trace("Surreality Result Summary Table Started");
                PdfPTable table = new PdfPTable(4);
                table.DefaultCell.Border = Rectangle.NO_BORDER;
                table.WidthPercentage = 100;
                PdfPCell mcell = new PdfPCell();
                PdfPCell emcell = new PdfPCell();
                emcell.BorderWidthBottom = 0;
                emcell.BorderWidthRight = 0;
                emcell.BorderWidthLeft = 0;
                mcell.Colspan = 2;
                Paragraph mlcell = new Paragraph("Wyniki badania:", standardFont);
                mcell.AddElement(mlcell);
                mcell.BorderWidthBottom = 0;
                mcell.BorderWidthRight = 0;
                mcell.BorderWidthLeft = 0;
                // Heading row: spacer, two-column heading, spacer, giving four columns.
                table.AddCell(emcell);
                table.AddCell(mcell);
                table.AddCell(emcell);
                emcell.BorderWidthTop = 0;
                PdfPCell secondcell = new PdfPCell();
                
                PdfPCell tlcell = new PdfPCell();
                PdfPCell clcell = new PdfPCell();
                PdfPCell screll = new PdfPCell();
                Paragraph trcell1 = new Paragraph("Data badania:", smallFont);
                Paragraph trcell2 = new Paragraph("Czas trwania badania:", smallFont);
                // The date field was truncated in place by the entry method, so it prints only its
                // first ten characters here.
                String date = String.Format("{0}", currentSurrealityResults.date);
                String time = String.Format("{0}", currentSurrealityResults.TimeElapsed);
                Paragraph tlcell1 = new Paragraph(date, smallFont);
                Paragraph tlcell2 = new Paragraph(time, smallFont);
                tlcell.AddElement(tlcell1);
                clcell.AddElement(tlcell2);
                secondcell.AddElement(trcell2);
                screll.AddElement(trcell1);
                tlcell.BorderWidth = 0;
                clcell.BorderWidth = 0;
                screll.BorderWidth = 0;
                secondcell.BorderWidth = 0;
                tlcell.Colspan = 2;
                clcell.Colspan = 2;
                screll.Colspan = 2;
                secondcell.Colspan = 2;
                // Two rows: the date label and value, then the duration label and value, each
                // label and value spanning two columns.
                table.AddCell(screll);
                table.AddCell(tlcell);
                table.AddCell(secondcell);
                table.AddCell(clcell);

                PdfPCell rtlcell = new PdfPCell();
                PdfPCell rtrcell = new PdfPCell();
                PdfPCell rbrcell = new PdfPCell();
                PdfPCell rblcell = new PdfPCell();
                // The counts are printed as stored in the helper; nothing here checks that they
                // add up to the number of answers in the table below.
                String correct = String.Format("{0}", currentSurrealityResults.correctAnswers);
                String wrong = String.Format("{0}", currentSurrealityResults.wrongAnswers);
                Paragraph rtlcell1 = new Paragraph(correct, smallFont);
                Paragraph rtrcell2 = new Paragraph(wrong, smallFont);
                Paragraph rbrcell2 = new Paragraph("Liczba poprawnych reakcji:", smallFont);
                Paragraph rblcell3 = new Paragraph("Liczba błędnych reakcji:", smallFont);
                rtlcell.AddElement(rtlcell1);
                rtlcell.BorderWidth = 0;
                rtrcell.AddElement(rtrcell2);
                rtrcell.BorderWidth = 0;
                rbrcell.AddElement(rbrcell2);
                rbrcell.BorderWidth = 0;
                rblcell.AddElement(rblcell3);
                rblcell.BorderWidth = 0;
                // The last row's label and value get the bottom line and 15 units of padding,
                // separating this block from the next one.
                rblcell.PaddingBottom = 15;
                rblcell.BorderWidthBottom = 1;
                rtrcell.BorderWidthBottom = 1;
                rtrcell.PaddingBottom = 15;
                log.Trace("Adding cells to table");
                rbrcell.Colspan = 2;
                rtlcell.Colspan = 2;
                rblcell.Colspan = 2;
                rtrcell.Colspan = 2;
                // Final two rows in order: correct-count label and value, then wrong-count label
                // and value.
                table.AddCell(rbrcell);
                table.AddCell(rtlcell);
                table.AddCell(rblcell);
                table.AddCell(rtrcell);
                log.Trace("Adding table to document");
                doc.Add(table);
                log.Trace("Surreality Result Summary Table Success");
            }    
            catch (Exception e)
            {
                // Logged and swallowed, like the other Surreality sections, so the rest of the
                // report is still written.
                log.Error("Surreality Result Summary Table Failed", e);
            }

        }

        /// <summary>
        /// Adds the Dot results block: a heading row, then rows for the date, correct reactions and
        /// wrong reactions from currentDotResults. There is no try/catch, so any exception here,
        /// for example when the field is unset, propagates out of DotResultsPdf.
        /// </summary>
        public void DotResultSummary(Document doc)
        {
            PdfPTable table = new PdfPTable(4);
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.WidthPercentage = 100;
            PdfPCell mcell = new PdfPCell();
            PdfPCell emcell = new PdfPCell();
            emcell.BorderWidthBottom = 0;
            emcell.BorderWidthRight = 0;
            emcell.BorderWidthLeft = 0;
            mcell.Colspan = 2;
            Paragraph mlcell = new Paragraph("Podsumowanie wyników:", standardFont);
            mcell.AddElement(mlcell);
            mcell.BorderWidthBottom = 0;
            mcell.BorderWidthRight = 0;
            mcell.BorderWidthLeft = 0;
            table.AddCell(emcell);
            table.AddCell(mcell);
            table.AddCell(emcell);
            emcell.BorderWidthTop = 0;
            PdfPCell secondcell = new PdfPCell();

            PdfPCell tlcell = new PdfPCell();
            PdfPCell clcell = new PdfPCell();
            PdfPCell screll = new PdfPCell();
            Paragraph trcell1 = new Paragraph("Data badania:", smallFont);
            Paragraph trcell2 = new Paragraph("Liczba poprawnych reakcji:", smallFont);
            // The date was already shortened to ten characters by DotResultsPdf.
            String date = String.Format("{0}", currentDotResults.date);
            String correct = String.Format("{0}", currentDotResults.correctAnswers);
            Paragraph tlcell1 = new Paragraph(date, smallFont);
            Paragraph tlcell2 = new Paragraph(correct, smallFont);
            tlcell.AddElement(tlcell1);
            clcell.AddElement(tlcell2);
            secondcell.AddElement(trcell2);
            screll.AddElement(trcell1);
            tlcell.BorderWidth = 0;
            clcell.BorderWidth = 0;
            screll.BorderWidth = 0;
            secondcell.BorderWidth = 0;
            tlcell.Colspan = 2;
            clcell.Colspan = 2;
            screll.Colspan = 2;
            secondcell.Colspan = 2;
            table.AddCell(screll);
            table.AddCell(tlcell);
            table.AddCell(secondcell);
            table.AddCell(clcell);

            // The last pair, the wrong-reaction count, gets a bottom line on both cells and extra
            // bottom padding on the value.
            PdfPCell rtrcell = new PdfPCell();
            PdfPCell rbrcell = new PdfPCell();
            String wrong = String.Format("{0}", currentDotResults.wrongAnswers);
            Paragraph rtrcell2 = new Paragraph(wrong, smallFont);
            Paragraph rbrcell2 = new Paragraph("Ilość błędnych reakcji:", smallFont);
            rtrcell.AddElement(rtrcell2);
            rtrcell.BorderWidth = 0;
            rbrcell.AddElement(rbrcell2);
            rbrcell.BorderWidth = 0;
            emcell.BorderWidthBottom = 1;
            rtrcell.BorderWidthBottom = 1;
            rbrcell.BorderWidthBottom = 1;
            rtrcell.PaddingBottom = 15;
            emcell.PaddingBottom = 5;
            rbrcell.Colspan = 2;
            rtrcell.Colspan = 2;
            // The wrong-count label and value complete the third data row.
            table.AddCell(rbrcell);
            table.AddCell(rtrcell);
            doc.Add(table);
        }

        /// <summary>
        /// Adds the Dot extra-indicators block. The test duration row is fixed text, not read from
        /// the helper, while the average reaction time comes from currentDotResults.timeAverage.
        /// </summary>
        public void DotBonusInfo(Document doc)
        {
            PdfPTable table = new PdfPTable(4);
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.WidthPercentage = 100;
            PdfPCell mcell = new PdfPCell();
            PdfPCell emcell = new PdfPCell();
            emcell.BorderWidthBottom = 0;
            emcell.BorderWidthRight = 0;
            emcell.BorderWidthLeft = 0;
            mcell.Colspan = 2;
            Paragraph mlcell = new Paragraph("Wskaźniki dodatkowe:", standardFont);
            mcell.AddElement(mlcell);
            mcell.BorderWidthBottom = 0;
            mcell.BorderWidthRight = 0;
            mcell.BorderWidthLeft = 0;
            table.AddCell(emcell);
            table.AddCell(mcell);
            table.AddCell(emcell);
            emcell.BorderWidthTop = 0;

            PdfPCell tlcell = new PdfPCell();
            PdfPCell screll = new PdfPCell();
            Paragraph trcell2 = new Paragraph("Czas trwania testu:", smallFont);
            // The duration is the constant "60 sekund" for every Dot report, whatever was actually
            // recorded.
            String duration = "60 sekund";
            Paragraph tlcell1 = new Paragraph(duration, smallFont);
            tlcell.AddElement(tlcell1);
            screll.AddElement(trcell2);
            tlcell.BorderWidth = 0;
            screll.BorderWidth = 0;
            tlcell.Colspan = 2;
            screll.Colspan = 2;
            table.AddCell(screll);
            table.AddCell(tlcell);

            PdfPCell rtrcell = new PdfPCell();
            PdfPCell rbrcell = new PdfPCell();
            // The average is formatted with String.Format, so a null value prints as empty.
            String aver = String.Format("{0}", currentDotResults.timeAverage);
            Paragraph rtrcell2 = new Paragraph(aver, smallFont);
            Paragraph rbrcell2 = new Paragraph("Średni czas reakcji:", smallFont);
            rtrcell.AddElement(rtrcell2);
            rtrcell.BorderWidth = 0;
            rbrcell.AddElement(rbrcell2);
            rbrcell.BorderWidth = 0;
            rtrcell.BorderWidthBottom = 1;
            rbrcell.BorderWidthBottom = 1;
            rtrcell.PaddingBottom = 15;
            // The average-time label and value each span two columns and together close the table
            // with a bottom line.
            rbrcell.Colspan = 2;
            rtrcell.Colspan = 2;
            table.AddCell(rbrcell);
            table.AddCell(rtrcell);
            doc.Add(table);
        }

        /// <summary>
        /// Writes the Dot report with the same order of steps as the Surreality report: store
        /// state, name the file, prepare the folder, shorten the date, then title, patient data,
        /// summary, indicators and footer. It has no answer table and no catch block, so failures
        /// reach the caller without being logged here.
        /// </summary>
        public void DotResultsPdf(DotResultHelper DHelper, Patient patient, PatientAge patientAge, String version)
        {
            // Both fields must be set before the section methods run, since those methods read
            // only the fields.
            currentDotResults = DHelper;
            currentPatient = patient;

            //Create the name for the document
            String directoryName = "Monitorowanie";
            // The file is named "<full date> Monitorowanie.pdf", built before the date is
            // shortened below.
            String name = CreateName(directoryName, DHelper.date);
            String pathToPatientDirectory = CreateDirectory(patient);

            //Sets up the path to the file
            String path = Path.Combine(pathToPatientDirectory, name);
            // From here on the helper's date is its first ten characters, or null if the string
            // was shorter.
            DHelper.date = transformDate(DHelper.date);

            Document doc = new Document();
            // FileMode.Create replaces any earlier Dot report with the same date in this patient's
            // folder.
            PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            doc.SetMargins(50, 50, 50, 50);
            doc.SetPageSize(new iTextSharp.text.Rectangle(PageSize.Letter.Width, PageSize.Letter.Height));

            // Page size and margins were set above, before Open, so they apply to the first page.
            doc.Open();

            //Test name
            TitleTable(doc, "Test Monitorowania");

            //Write the patient details 
            PatientDisplay(doc, patientAge);

            //Write the test summary
            DotResultSummary(doc);

            // Adds the indicators block after the summary, which fixes their order on the page.
            DotBonusInfo(doc);

            Footer(doc, version);

            // Finishes the PDF file; the document cannot be added to after this.
            doc.Close();
        }

        /// <summary>
        /// Writes the constant-monitoring report. The helper's testType serves both as the file
        /// name suffix and as the printed title. Example: testType "T" gives "&lt;date&gt; T.pdf"
        /// and the title "T".
        /// </summary>
        public void ConstantMonitorResultsPdf(ConstantMonitorResultHelper CMHelper, Patient patient, PatientAge age, String version)
        {
            // Stored state that ConstantMonitorResultSummary and ConstantMonitorBonusInfo read
            // later.
            currentConstantMonitorResults = CMHelper;
            currentPatient = patient;

            //Create the name for the document
            String name = CreateName(CMHelper.testType, CMHelper.date);
            // The patient folder is created if missing; a null return here makes the following
            // Path.Combine throw.
            String pathToPatientDirectory = CreateDirectory(patient);

            //Sets up the path to the file
            String path = Path.Combine(pathToPatientDirectory, name);
            // Date shortening comes after CreateName for the same reason as in the other entry
            // methods: the file name keeps the full date.
            CMHelper.date = transformDate(CMHelper.date);

            Document doc = new Document();
            // Overwrites an existing file of the same name.
            PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            doc.SetMargins(50, 50, 50, 50);
            doc.SetPageSize(new iTextSharp.text.Rectangle(PageSize.Letter.Width, PageSize.Letter.Height));

            doc.Open();

            //Test name
            TitleTable(doc, CMHelper.testType);

            //Write the patient details 
            PatientDisplay(doc, age);

            //Write the test summary
            ConstantMonitorResultSummary(doc);

            // Adds the average reaction time block after the summary.
            ConstantMonitorBonusInfo(doc);

            Footer(doc, version);

            // Completes and closes the PDF.
            doc.Close();
        }

        /// <summary>
        /// Adds the results block for constant monitoring: a heading row, then rows for the date,
        /// correct reactions, over-reactions and missed reactions, all read from
        /// currentConstantMonitorResults. There is no exception handling here.
        /// </summary>
        private void ConstantMonitorResultSummary(Document doc)
        {
            PdfPTable table = new PdfPTable(4);
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.WidthPercentage = 100;
            PdfPCell mcell = new PdfPCell();
            PdfPCell emcell = new PdfPCell();
            emcell.BorderWidthBottom = 0;
            emcell.BorderWidthRight = 0;
            emcell.BorderWidthLeft = 0;
            mcell.Colspan = 2;
            Paragraph mlcell = new Paragraph("Wyniki badania:", standardFont);
            mcell.AddElement(mlcell);
            mcell.BorderWidthBottom = 0;
            mcell.BorderWidthRight = 0;
            mcell.BorderWidthLeft = 0;
            table.AddCell(emcell);
            table.AddCell(mcell);
            table.AddCell(emcell);
            // This border change follows the spacer's last AddCell call in this method.
            emcell.BorderWidthTop = 0;
            PdfPCell secondcell = new PdfPCell();

            PdfPCell tlcell = new PdfPCell();
            PdfPCell clcell = new PdfPCell();
            PdfPCell screll = new PdfPCell();
            Paragraph trcell1 = new Paragraph("Data badania:", smallFont);
            Paragraph trcell2 = new Paragraph("Liczba poprawnych reakcji:", smallFont);
            // Prints the ten-character date left by the entry method.
            String date = String.Format("{0}", currentConstantMonitorResults.date);
            String correct = String.Format("{0}", currentConstantMonitorResults.correctAnswers);
            Paragraph tlcell1 = new Paragraph(date, smallFont);
            Paragraph tlcell2 = new Paragraph(correct, smallFont);
            tlcell.AddElement(tlcell1);
            clcell.AddElement(tlcell2);
            secondcell.AddElement(trcell2);
            screll.AddElement(trcell1);
            tlcell.BorderWidth = 0;
            clcell.BorderWidth = 0;
            screll.BorderWidth = 0;
            secondcell.BorderWidth = 0;
            tlcell.Colspan = 2;
            clcell.Colspan = 2;
            screll.Colspan = 2;
            secondcell.Colspan = 2;
            table.AddCell(screll);
            table.AddCell(tlcell);
            table.AddCell(secondcell);
            table.AddCell(clcell);

            PdfPCell rtlcell = new PdfPCell();
            PdfPCell rtrcell = new PdfPCell();
            PdfPCell rbrcell = new PdfPCell();
            PdfPCell rblcell = new PdfPCell();
            // Over-reaction and no-reaction counts go into the third and fourth data rows.
            String over = String.Format("{0}", currentConstantMonitorResults.overreact);
            String noreact = String.Format("{0}", currentConstantMonitorResults.noReaction);
            Paragraph rtlcell1 = new Paragraph(over, smallFont);
            Paragraph rtrcell2 = new Paragraph(noreact, smallFont);
            Paragraph rbrcell2 = new Paragraph("Liczba nadreakcji:", smallFont);
            Paragraph rblcell3 = new Paragraph("Liczba braków reakcji:", smallFont);
            rtlcell.AddElement(rtlcell1);
            rtlcell.BorderWidth = 0;
            rtrcell.AddElement(rtrcell2);
            rtrcell.BorderWidth = 0;
            rbrcell.AddElement(rbrcell2);
            rbrcell.BorderWidth = 0;
            rblcell.AddElement(rblcell3);
            rblcell.BorderWidth = 0;
            // The missed-reaction label and its value get the bottom line that closes the block;
            // only the value cell gets extra padding.
            rblcell.BorderWidthBottom = 1;
            rtrcell.BorderWidthBottom = 1;
            rtrcell.PaddingBottom = 15;
            rtlcell.Colspan = 2;
            rbrcell.Colspan = 2;
            rblcell.Colspan = 2;
            rtrcell.Colspan = 2;
            // Added as label then value for over-reactions, and then label then value for missed
            // reactions.
            table.AddCell(rbrcell);
            table.AddCell(rtlcell);
            table.AddCell(rblcell);
            table.AddCell(rtrcell);
            doc.Add(table);
        }

        /// <summary>
        /// Adds one indicator row with the average reaction time. Here emcell holds the heading
        /// text and tlcell is the one-column spacer, the reverse of how those names are used in the
        /// other section methods.
        /// </summary>
        public void ConstantMonitorBonusInfo(Document doc)
        {
            PdfPTable table = new PdfPTable(4);
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.WidthPercentage = 100;

            PdfPCell tlcell = new PdfPCell();
            // The spacer keeps only its top border and fills the first and fourth columns of the
            // heading row.
            tlcell.BorderWidthBottom = 0;
            tlcell.BorderWidthRight = 0;
            tlcell.BorderWidthLeft = 0;
            PdfPCell emcell = new PdfPCell();
            emcell.Colspan = 2;
            Paragraph mlcell = new Paragraph("Wskaźniki dodatkowe:", standardFont);
            emcell.AddElement(mlcell);
            emcell.BorderWidthBottom = 0;
            emcell.BorderWidthRight = 0;
            emcell.BorderWidthLeft = 0;
            table.AddCell(tlcell);
            table.AddCell(emcell);
            table.AddCell(tlcell);

            PdfPCell screll = new PdfPCell();
            PdfPCell sclcell = new PdfPCell();
            // The average time from the helper is printed through String.Format.
            String time = String.Format("{0}", currentConstantMonitorResults.averageTime);
            Paragraph tlcell2 = new Paragraph(time, smallFont);
            Paragraph rbrcell2 = new Paragraph("Średni czas reakcji:", smallFont);
            screll.AddElement(tlcell2);
            screll.BorderWidth = 0;
            sclcell.AddElement(rbrcell2);
            sclcell.BorderWidth = 0;
            screll.Colspan = 2;
            sclcell.Colspan = 2;
            // Both cells of the only data row get a bottom line, and the value also gets 15 units
            // of padding.
            sclcell.BorderWidthBottom = 1;
            screll.BorderWidthBottom = 1;
            screll.PaddingBottom = 15;
            // Label first, then value, each spanning two of the four columns.
            table.AddCell(sclcell);
            table.AddCell(screll);
            doc.Add(table);
        }

        /// <summary>
        /// Writes the Squares report with the same sequence as the other entry methods. The file
        /// name suffix is the fixed "kwadraty", while the title uses a quoted form of the test
        /// name.
        /// </summary>
        public void SquaresResultsPdf(SquaresResultHelper SQHelper, Patient patient, PatientAge age, String version)
        {
            // Fields are read later by SquaresResultSummary and SquaresBonusInfo.
            currentSquaresResults = SQHelper;
            currentPatient = patient;

            //Create the name for the document
            String name = CreateName("kwadraty", SQHelper.date);
            // The folder is built from patient Id, surname and name.
            String pathToPatientDirectory = CreateDirectory(patient);

            //Sets up the path to the file
            String path = Path.Combine(pathToPatientDirectory, name);
            // The printed date becomes its first ten characters; the file name already holds the
            // full value.
            SQHelper.date = transformDate(SQHelper.date);

            Document doc = new Document();
            // A report with the same date replaces the earlier file.
            PdfWriter.GetInstance(doc, new FileStream(path, FileMode.Create));
            doc.SetMargins(50, 50, 50, 50);
            doc.SetPageSize(new iTextSharp.text.Rectangle(PageSize.Letter.Width, PageSize.Letter.Height));

            doc.Open();

            //Test name
            TitleTable(doc, "Test \"Kwadraty\"");

            //Write the patient details 
            PatientDisplay(doc, age);

            //Write the test summary
            SquaresResultSummary(doc);

            // Adds the average-time indicators after the summary.
            SquaresBonusInfo(doc);

            Footer(doc, version);

            // Finishes the file.
            doc.Close();
        }

        /// <summary>
        /// Adds the Squares results block: a heading row, then rows for the date, correctly
        /// reproduced sequences and correctly reproduced layouts, taken from currentSquaresResults.
        /// </summary>
        private void SquaresResultSummary(Document doc)
        {
            PdfPTable table = new PdfPTable(4);
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.WidthPercentage = 100;
            PdfPCell mcell = new PdfPCell();
            PdfPCell emcell = new PdfPCell();
            emcell.BorderWidthBottom = 0;
            emcell.BorderWidthRight = 0;
            emcell.BorderWidthLeft = 0;
            mcell.Colspan = 2;
            Paragraph mlcell = new Paragraph("Wyniki badania:", standardFont);
            mcell.AddElement(mlcell);
            mcell.BorderWidthBottom = 0;
            mcell.BorderWidthRight = 0;
            mcell.BorderWidthLeft = 0;
            table.AddCell(emcell);
            table.AddCell(mcell);
            table.AddCell(emcell);
            emcell.BorderWidthTop = 0;
            PdfPCell secondcell = new PdfPCell();

            PdfPCell tlcell = new PdfPCell();
            PdfPCell clcell = new PdfPCell();
            PdfPCell screll = new PdfPCell();
            Paragraph trcell1 = new Paragraph("Data badania:", smallFont);
            Paragraph trcell2 = new Paragraph("Liczba poprawnie odtworzonych sekwencji:", smallFont);
            // The date shown is the value already shortened by SquaresResultsPdf.
            String date = String.Format("{0}", currentSquaresResults.date);
            String sequences = String.Format("{0}", currentSquaresResults.correctSequences);
            Paragraph tlcell1 = new Paragraph(date, smallFont);
            Paragraph tlcell2 = new Paragraph(sequences, smallFont);
            tlcell.AddElement(tlcell1);
            clcell.AddElement(tlcell2);
            secondcell.AddElement(trcell2);
            screll.AddElement(trcell1);
            tlcell.BorderWidth = 0;
            clcell.BorderWidth = 0;
            screll.BorderWidth = 0;
            secondcell.BorderWidth = 0;
            screll.Colspan = 2;
            tlcell.Colspan = 2;
            clcell.Colspan = 2;
            secondcell.Colspan = 2;
            table.AddCell(screll);
            table.AddCell(tlcell);
            table.AddCell(secondcell);
            table.AddCell(clcell);

            PdfPCell rtlcell = new PdfPCell();
            PdfPCell rtrcell = new PdfPCell();
            // Layout count for the last data row; its label goes into rtrcell and its value into
            // rtlcell.
            String layout = String.Format("{0}", currentSquaresResults.correctLayouts);
            Paragraph rtlcell1 = new Paragraph(layout, smallFont);
            Paragraph rbrcell2 = new Paragraph("Ilość poprawnie odtworzonych układów:", smallFont);
            rtrcell.AddElement(rbrcell2);
            rtrcell.BorderWidth = 0;
            rtlcell.AddElement(rtlcell1);
            rtlcell.BorderWidth = 0;
            rtlcell.Colspan = 2;
            rtrcell.Colspan = 2;
            // Both cells of the final row get a bottom line, and the value also gets 15 units of
            // padding.
            rtrcell.BorderWidthBottom = 1;
            rtlcell.BorderWidthBottom = 1;
            rtlcell.PaddingBottom = 15;
            emcell.PaddingBottom = 15;
            emcell.BorderWidthBottom = 1;
            // Label cell first, then value, keeping label/value order within the row.
            table.AddCell(rtrcell);
            table.AddCell(rtlcell);
            doc.Add(table);
        }

        /// <summary>
        /// Adds the Squares extra-indicators block: a heading row, then rows for the average first
        /// reaction time and the average task completion time.
        /// </summary>
        private void SquaresBonusInfo(Document doc)
        {
            // Spacer for both outer heading columns, with only the top border left visible.
            PdfPCell emcell = new PdfPCell();
            emcell.BorderWidthBottom = 0;
            emcell.BorderWidthRight = 0;
            emcell.BorderWidthLeft = 0;
            emcell.BorderWidthBottom = 0;

            PdfPTable table = new PdfPTable(4);
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.WidthPercentage = 100;
            PdfPCell mcell = new PdfPCell();
            mcell.Colspan = 2;
            Paragraph mlcell = new Paragraph("Wskaźniki dodatkowe:", standardFont);
            mcell.AddElement(mlcell);
            mcell.BorderWidthBottom = 0;
            mcell.BorderWidthRight = 0;
            mcell.BorderWidthLeft = 0;
            table.AddCell(emcell);
            table.AddCell(mcell);
            table.AddCell(emcell);

            PdfPCell screll = new PdfPCell();
            PdfPCell sclcell = new PdfPCell();
            PdfPCell rtlcell = new PdfPCell();
            PdfPCell rtrcell = new PdfPCell();
            // Both averages are printed through String.Format, so null values show as empty text.
            String firstreact = String.Format("{0}", currentSquaresResults.averageFirstReaction);
            String averagetime = String.Format("{0}",currentSquaresResults.averageTime);
            Paragraph rtlcell1 = new Paragraph(averagetime, smallFont);
            Paragraph rtrcell2 = new Paragraph(firstreact, smallFont);
            Paragraph rbrcell2 = new Paragraph("Średni czas pierwszej reakcji", smallFont);
            Paragraph rblcell3 = new Paragraph("Średni czas realizacji zadania:", smallFont);
            // Despite its name, rtlcell receives the first-reaction value and screll receives the
            // average-time value. The AddCell order below pairs each label with the right value.
            rtlcell.AddElement(rtrcell2);
            rtlcell.BorderWidth = 0;
            screll.AddElement(rtlcell1);
            screll.BorderWidth = 0;
            sclcell.AddElement(rbrcell2);
            sclcell.BorderWidth = 0;
            rtrcell.AddElement(rblcell3);
            rtrcell.BorderWidth = 0;
            emcell.BorderWidthBottom = 1;
            emcell.PaddingBottom = 15;
            rtrcell.BorderWidthBottom = 1;
            screll.BorderWidthBottom = 1;
            screll.PaddingBottom = 15;
            sclcell.Colspan = 2;
            rtlcell.Colspan = 2;
            rtrcell.Colspan = 2;
            screll.Colspan = 2;
            // Rows come out as first-reaction label and value, then completion-time label and
            // value.
            table.AddCell(sclcell);
            table.AddCell(rtlcell);
            table.AddCell(rtrcell);
            table.AddCell(screll);
            doc.Add(table);
        }

        /// <summary>
        /// Keeps only the first ten characters of the date string. A string of ten or fewer
        /// characters that is exactly ten comes back unchanged, so calling it twice gives the same
        /// result. A shorter string or null throws inside Substring; that is caught and logged, and
        /// null is returned, which later prints as an empty date.
        /// </summary>
        public String transformDate(String date)
        {
            try
            {
                log.Trace("Transform Date Started");
                // Substring(0, 10) needs at least ten characters; for a longer string everything
                // after the tenth character is dropped.
                return date.Substring(0, 10);
            }
            catch (Exception e)
            {
                log.Error("Transform Date Failed", e);
                return null;
            }
        }

        /// <summary>
        /// Adds the patient data block from currentPatient plus the age passed in. After a heading
        /// row come three rows of four single-column cells: first name and surname, PESEL and
        /// birthday, then address and age. The last row has a bottom line and padding. Errors are
        /// logged and swallowed, so the report continues without this block.
        /// </summary>
        private void PatientDisplay(Document doc, PatientAge age)
        {
            try
            {
                log.Trace("Patient Display Table Creation Started");
                PdfPTable table = new PdfPTable(4);
                table.DefaultCell.Border = Rectangle.NO_BORDER;
                table.WidthPercentage = 100;

                log.Trace("Setting up cells");
                PdfPCell trcell = new PdfPCell();
                PdfPCell tlcell = new PdfPCell();
                // The spacer keeps only its top border and sits on both sides of the two-column
                // heading.
                tlcell.BorderWidthBottom = 0;
                tlcell.BorderWidthRight = 0;
                tlcell.BorderWidthLeft = 0;
                trcell.Colspan = 2;
                Paragraph trcell1 = new Paragraph("Dane Pacjenta:", standardFont);
                trcell.AddElement(trcell1);
                trcell.BorderWidthBottom = 0;
                trcell.BorderWidthRight = 0;
                trcell.BorderWidthLeft = 0;

                log.Trace("Adding some cells");
                table.AddCell(tlcell);
                table.AddCell(trcell);
                table.AddCell(tlcell);
                tlcell.BorderWidthTop = 0;

                PdfPCell tltlcell = new PdfPCell();
                PdfPCell tltrcell = new PdfPCell();
                PdfPCell trtlcell = new PdfPCell();
                PdfPCell trtrcell = new PdfPCell();

                // Labels and values alternate across four single-column cells rather than
                // label/value pairs spanning two columns.
                Paragraph imcell1 = new Paragraph("Imię:", smallFont);
                Paragraph nazcell1 = new Paragraph("Nazwisko:", smallFont);
                // Each patient value is formatted through String.Format, so a null field prints as
                // empty.
                String name = String.Format("{0}", currentPatient.Name);
                String surname = String.Format("{0}", currentPatient.Surname);
                Paragraph tltlcell1 = new Paragraph(name, smallFont);
                Paragraph tltrcell2 = new Paragraph(surname, smallFont);
                tltrcell.AddElement(tltlcell1);
                trtlcell.AddElement(tltrcell2);
                tltlcell.AddElement(nazcell1);
                trtrcell.AddElement(imcell1);
                tltrcell.BorderWidth = 0;
                trtlcell.BorderWidth = 0;
                trtrcell.BorderWidth = 0;
                tltlcell.BorderWidth = 0;
                // Second row: first-name label, first name, surname label, surname.
                table.AddCell(trtrcell);
                table.AddCell(tltrcell);
                table.AddCell(tltlcell);
                table.AddCell(trtlcell);

                PdfPCell tltrrcell = new PdfPCell();
                PdfPCell tltlrcell = new PdfPCell();
                PdfPCell trtlrcell = new PdfPCell();
                PdfPCell trtrrcell = new PdfPCell();

                PdfPCell tltlrrcell = new PdfPCell();
                PdfPCell tltlrlcell = new PdfPCell();
                PdfPCell trtlrrcell = new PdfPCell();
                PdfPCell trtlrlcell = new PdfPCell();

                String PESEL = String.Format("{0}", currentPatient.PESEL);
                String birthday = String.Format("{0}", currentPatient.Birthday);
                String address = String.Format("{0}", currentPatient.Address);
                // Age text built from the PatientAge parts. Example: years 7, months 3 and days 12
                // give "7 lat 3 miesięcy 12 dni".
                String actualAge = String.Format("{0} lat {1} miesięcy {2} dni", age.years, age.months, age.days);
               
                Paragraph aplcell3 = new Paragraph(PESEL, smallFont);
                Paragraph arplcell4 = new Paragraph(birthday, smallFont);
                Paragraph aplcell5 = new Paragraph(address, smallFont);
                Paragraph wiek = new Paragraph(actualAge, smallFont);

                Paragraph aplcell1 = new Paragraph("PESEL:", smallFont);
                Paragraph aplcell2 = new Paragraph("Data urodzenia:", smallFont);
                Paragraph arplcell1 = new Paragraph("Adres:", smallFont);
                Paragraph wcell1 = new Paragraph("Wiek:", smallFont);

                tltrrcell.AddElement(aplcell3);
                tltrrcell.BorderWidth = 0;

                tltlrcell.AddElement(arplcell4);
                tltlrcell.BorderWidth = 0;

                trtlrcell.AddElement(aplcell5);
                trtlrcell.BorderWidth = 0;

                tltlrlcell.AddElement(aplcell1);
                tltlrlcell.BorderWidth = 0;

                trtlrrcell.AddElement(aplcell2);
                trtlrrcell.BorderWidth = 0;

                tltlrrcell.AddElement(arplcell1);
                tltlrrcell.BorderWidth = 0;

                // Third row: PESEL label, PESEL value, birth date label, birth date value.
                table.AddCell(tltlrlcell);
                table.AddCell(tltrrcell);
                table.AddCell(trtlrrcell);
                table.AddCell(tltlrcell);

                // The address label and value get the bottom line and padding after their content
                // is set and before they are added in the last row.
                tltlrrcell.BorderWidthBottom = 1;
                tltlrrcell.PaddingBottom = 15;

                trtlrcell.BorderWidthBottom = 1;
                trtlrcell.PaddingBottom = 15;

                trtlrlcell.AddElement(wcell1);
                trtlrlcell.BorderWidth = 0;
                trtlrlcell.BorderWidthBottom = 1;
                trtlrlcell.PaddingBottom = 15;

                trtrrcell.AddElement(wiek);
                trtrrcell.BorderWidth = 0;
                trtrrcell.BorderWidthBottom = 1;
                trtrrcell.PaddingBottom = 15;

                log.Trace("Adding to main table");
                // Last row: address label, address, age label, age. All four have a bottom line
                // and 15 units of padding that close the block.
                table.AddCell(tltlrrcell);
                table.AddCell(trtlrcell);
                table.AddCell(trtlrlcell);
                table.AddCell(trtrrcell);

                log.Trace("Adding Table to document");
                // The table is appended after the title block, because every entry method calls
                // this right after TitleTable.
                doc.Add(table);      
                log.Trace("Patient Table Adding Successful");
            }
            catch (Exception e)
            {
                log.Error("Patient Display Table Creation Failed", e);
            }
        }

        /// <summary>
        /// Adds a three-column row with the version text in the right-hand column, followed by a
        /// blank line. Errors are logged and swallowed; its log messages reuse the title table
        /// wording.
        /// </summary>
        private void Footer(Document doc, String version)
        {
            try
            {
                log.Trace("Creating Title Table Started");
                // Three equal columns; only the last holds content.
                PdfPTable table = new PdfPTable(3);
                table.DefaultCell.Border = Rectangle.TOP_BORDER;
                table.WidthPercentage = 100;

                PdfPCell coaCell = new PdfPCell();
                coaCell.Colspan = 1;
                coaCell.Border = Rectangle.NO_BORDER;

                PdfPCell lgCell = new PdfPCell();
                lgCell.Border = Rectangle.NO_BORDER;
                // The version string passed to the entry method is printed right-aligned in the
                // small font.
                Paragraph k = new Paragraph(version, smallFont );
                log.Debug("Adding cells to table");
                k.Alignment = Element.ALIGN_RIGHT;
                coaCell.AddElement(k);

                // The same empty, borderless cell fills the first two columns, pushing the version
                // into the third.
                table.AddCell(lgCell);
                table.AddCell(lgCell);
                table.AddCell(coaCell);

                log.Debug("Adding table to document");
                doc.Add(table);
                // A blank paragraph in the standard font adds a line of space after the footer
                // table.
                doc.Add(new Paragraph(" ", standardFont));
                log.Trace("Creating title table success");
            }
            catch (Exception e)
            {
                log.Error("Creating Title Table Failed", e);
            }
        }
        /// <summary>
        /// Adds the report header: a first row with two logos in the outer columns and an empty
        /// middle cell, then a row spanning all three columns with the centered title in the large
        /// bold font. A blank paragraph follows for spacing. Errors, for example a failing resource
        /// load, are logged and leave the report without a header.
        /// </summary>
        private void TitleTable(Document doc, String Name)
        {
            try
            {
                log.Trace("Creating Title Table Started");
                PdfPTable table = new PdfPTable(3);
                table.DefaultCell.Border = Rectangle.TOP_BORDER;
                table.WidthPercentage = 100;

                PdfPCell coaCell = new PdfPCell();
                // A span of 3 puts the title in its own full-width row below the logos.
                coaCell.Colspan = 3;
                coaCell.Border = Rectangle.NO_BORDER;
                PdfPCell coa2Cell = new PdfPCell();
                coa2Cell.Border = Rectangle.NO_BORDER;
                PdfPCell lgCell = new PdfPCell();
                lgCell.Border = Rectangle.NO_BORDER;
                PdfPCell emCell = new PdfPCell();
                emCell.Border = Rectangle.NO_BORDER;
                Paragraph description = new Paragraph(Name, largeFont);

                // The embedded logo bitmap is turned into an encoded byte array by ImageConverter,
                // so that iText's Image.GetInstance can read it.
                System.Drawing.Bitmap temp = Dopdf.Properties.Resources.logo_FenraTia_na_raporty;
                System.Drawing.ImageConverter _imageConverter = new System.Drawing.ImageConverter();
                byte[] imgBytes = (byte[])_imageConverter.ConvertTo(temp, typeof(byte[]));
                // The bitmap is disposed once its bytes are held; the iText image below is built
                // from the byte array only.
                temp.Dispose();
                // Centered inside its cell, this logo goes to the right-hand column of the first
                // row.
                Image fenratiaImag = Image.GetInstance(imgBytes);
                fenratiaImag.Alignment = Element.ALIGN_CENTER;

                System.Drawing.Bitmap temp2 = Dopdf.Properties.Resources.logo_BRALETOR_na_raporty;
                System.Drawing.ImageConverter _imageConverter2 = new System.Drawing.ImageConverter();
                byte[] imgBytes2 = (byte[])_imageConverter2.ConvertTo(temp2, typeof(byte[]));
                temp2.Dispose();
                // The second logo is built the same way and placed in the left-hand column.
                Image pu1Imag = Image.GetInstance(imgBytes2);
                pu1Imag.Alignment = Element.ALIGN_CENTER;

                log.Trace("Adding cells to table");
                description.Alignment = Element.ALIGN_CENTER;
                coa2Cell.AddElement(fenratiaImag);
                emCell.AddElement(pu1Imag);
                coaCell.AddElement(description);

                // Adding order fixes the layout: left logo, empty cell, right logo, then the
                // spanning title cell that begins the second row.
                table.AddCell(emCell);
                table.AddCell(lgCell);
                table.AddCell(coa2Cell);
                table.AddCell(coaCell);

                log.Trace("Adding table to document");
                doc.Add(table);
                // A blank standard-font line separates the header from the patient block.
                doc.Add(new Paragraph(" ", standardFont));
                log.Trace("Creating title table success");
            }
            catch (Exception e)
            {
                log.Error("Creating Title Table Failed", e);
            }
        }

        /// <summary>
        /// Returns the patient folder path and creates that folder if it is missing. The path is
        /// directory + Id + " " + Surname + " " + Name + "/"; for example, a directory of
        /// "reports/", Id 7, Surname "S" and Name "N" gives "reports/7 S N/". On any exception it
        /// logs and returns null, which makes the caller's Path.Combine throw.
        /// </summary>
        public String CreateDirectory(Patient patient)
        {
            try
            {
                log.Trace("Creating Directory");
                //Create directory with histories of Orvar tests for each patient
                String pathToPatientDirectory = directory + patient.Id.ToString() + " " +
                    patient.Surname + " " + patient.Name + "/";

                // The existence check only skips the create call for a folder that is already
                // there; repeated reports for the same patient reuse it.
                if (!Directory.Exists(pathToPatientDirectory))
                {
                    //If directory does not exist create it
                    Directory.CreateDirectory(pathToPatientDirectory);
                }

                // The returned path ends with "/", and the entry methods join the file name to it
                // with Path.Combine.
                return pathToPatientDirectory;
            }
            catch (Exception e)
            {
                log.Error("Directory Creation Failed", e);
                return null;
            }
        }

        /// <summary>
        /// Builds "&lt;date&gt; &lt;testname&gt;.pdf" from its two arguments. Example: date "D" and
        /// test name "kwadraty" give "D kwadraty.pdf". The date is whatever string the helper holds
        /// before truncation, so any characters it contains end up in the file name.
        /// </summary>
        public String CreateName(String testname, String date)
        {
            try
            {
                log.Trace("Creating file name started");
                // String.Format writes null arguments as empty text, so a null date gives "
                // kwadraty.pdf" instead of an exception.
                String name = String.Format("{0} {1}.pdf", date, testname);
                return name;
            }
            catch (Exception e)
            {
                log.Error("Creating file name failed", e);
                // Returns null after logging, which makes the caller's Path.Combine throw.
                return null;
            }
        }

        /// <summary>
        /// Static NLog logger shared by all instances; GetCurrentClassLogger names it after this
        /// class, and every method writes its trace and error messages through it.
        /// </summary>
        static Logger log = NLog.LogManager.GetCurrentClassLogger();
    }

    

}
