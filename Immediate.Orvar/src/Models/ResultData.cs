/*
 * Turns stored test results into PDF reports. ResultData holds one test's raw numbers. Each
 * ResultDataCompilator report method copies the fields its test needs into a test-specific helper,
 * as strings with unit suffixes, and passes that helper to DocPrinter together with the patient,
 * an age worked out at print time, and the program version. Every report method catches and logs
 * its own exceptions, so a failed report never reaches the caller.
 */
using Dopdf.TemporaryHelpers;
using Immediate.Orvar.Data;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Helpers;
using Immediate.Orvar.PDF;
using NLog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Immediate.Orvar.Models
{
    /// <summary>
    /// Each report reads a different subset of these fields. For example, wrongAnswers is printed
    /// as wrong answers for Dot and Surreality but as overreactions for the constant monitor, and
    /// correctAnswers becomes correct sequences for Squares.
    /// </summary>
    public class ResultData
    {
        public int id { get; set; }
        public string testType { get; set; }
        /// <summary>
        /// Copied into reports as it is, with no parsing, so its format is whatever the caller
        /// stored.
        /// </summary>
        public string date { get; set; }
        public int correctAnswers { get; set; }
        public int wrongAnswers { get; set; }
        /// <summary>
        /// Only the Surreality report reads this, and prints it as the total elapsed time.
        /// </summary>
        public int reactionTime { get; set; }
        public int averageTime { get; set; }
        public int averageCorrectTime { get; set; }
        public int averageWrongTime { get; set; }
        /// <summary>
        /// Only the constant monitor report reads noReaction; correctLayouts and
        /// averageFirstReactionTime are read only by the Squares report.
        /// </summary>
        public int noReaction { get; set; }
        public int correctLayouts { get; set; }
        public int averageFirstReactionTime { get; set; }
        public int SurrealityTableId { get; set; }
    }

    public class ResultDataCompilator
    {
        private static Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read once per instance from the RaportFolder app setting and used as the base path for
        /// DocPrinter and GetFolder. GetFolder appends text directly, so the setting must end with
        /// a path separator for the patient folder to land inside it.
        /// </summary>
        public string printPath = ConfigurationManager.AppSettings["RaportFolder"];

        public string version;

        /// <summary>
        /// Each new compilator builds a LicensingService and calls GetVersion once; that text is
        /// then stamped on every report this instance prints.
        /// </summary>
        public ResultDataCompilator()
        {
            var licenseService = new LicensingService();
            version = licenseService.GetVersion();
        }

        /// <summary>
        /// Works out the patient's age in years, months and days from the Birthday string, in
        /// day.month.year form, against the current clock rather than the test's date. Any
        /// exception, such as fewer than three dot-separated parts, a null patient or a day that
        /// doesn't exist in its month, sets all three fields to zero. If a part fails to parse, the
        /// result is returned with its fields never set.
        /// </summary>
        public PatientAge calculateAge(Patient patient)
        {
            var result = new PatientAge();
            try
            {
                log.Trace("Patient birthday called");
                //separate all numbers
                string[] birthdayNumbers = patient.Birthday.Split('.');
                // Read once, so every step below compares against the same instant.
                DateTime now = DateTime.Now;
                int d1;
                // The TryParse flags gate the calculation. The parsed d1, m1 and y1 drive the
                // arithmetic, while the string parts feed only the DateTime constructor.
                bool day1 = int.TryParse(birthdayNumbers[0], out d1);
                int m1;
                bool month1 = int.TryParse(birthdayNumbers[1], out m1);
                int y1;
                bool year1 = int.TryParse(birthdayNumbers[2], out y1);
                
                //change srtings
                string day = birthdayNumbers[0];
                string month = birthdayNumbers[1];
                string year = birthdayNumbers[2];
                if (day.Length == 1)
                {
                    day = "0" + day;
                }
                if (month.Length == 1)
                {
                    month = "0" + month;
                }
                //if values parse sucessfully - calculate age
                if (year1 && month1 && day1)
                {
                    // Building the DateTime also checks that the date exists: a day past the end
                    // of its month throws, and the catch block returns a zero age.
                    DateTime born = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                    // Packs both dates as YYYYMMDD integers, so that subtracting and dividing by
                    // 10000 counts whole years. For example, with today at month 3 day 10 and a
                    // birthday at month 8 day 15, the low part 0310 minus 0815 is negative, so the
                    // quotient is one less than the plain year difference.
                    int t1 = (now.Year*100 + now.Month) * 100 + now.Day;
                    int t2 = (y1 * 100 + m1) * 100 + d1;

                    result.years = (t1 - t2) / 10000;

                    //counth how many months
                    //when the month of registration is before birthday month
                    if (now.Month < m1)
                    {
                        // The birthday month is still ahead this year, so this counts months since
                        // the birthday month last year. For example, birth month 8 and current
                        // month 3 give 12 - 5 = 7.
                        result.months = 12 - (m1 - now.Month);
                    }
                    //if test is given during month of birthday
                    else if(now.Month == m1)
                    {
                        //check if it was during birthday or after
                        if(now.Day < d1)
                        {
                            // The birthday falls later in this same month, so 11 months have
                            // passed since the last one. The day step below adds the remaining
                            // days without lowering this value.
                            result.months = 11;
                        }
                        else
                        {
                            result.months = 0;
                        }
                    }
                    else
                    {
                        // The birthday month has already passed this year, so the plain difference
                        // is used. For example, birth month 2 and current month 5 give 3.
                        result.months = now.Month - m1;
                    }

                    //count how many days
                    if (now.Day < d1)
                    {
                        // If the birth day hasn't been reached yet, one month is borrowed, except
                        // in the birthday month, where the 11 above already accounts for it.
                        if(now.Month != m1)
                        {
                            result.months = result.months - 1;
                        }
                        // Every month counts as 30 days. Continuing the month-3 example, birth day
                        // 15 and today day 10 give 30 - 5 = 25 days, and months drop from 7 to 6.
                        result.days = 30 - (d1 - now.Day);
                    }
                    else
                    {
                        // The birth day has been reached, so the plain difference is used. For
                        // example, birth day 4 and today day 20 give 16.
                        result.days = now.Day - d1;
                    }
                }
            }
            catch (Exception e)
            {
                // All three fields are zeroed so the printed age reads 0 instead of partly
                // computed values.
                log.Error("Patient Birtday failed", e);
                result.days = 0;
                result.years = 0;
                result.months = 0;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Builds, and creates if missing, a folder under printPath named from Id, Surname and Name
        /// separated by spaces, and returns it with a trailing slash. CreateDirectory also creates
        /// missing parent folders. Characters in the names that aren't valid in paths make it
        /// throw, and this method doesn't catch the exception.
        /// </summary>
        public string GetFolder(Patient patient)
        {
            string folder = printPath + patient.Id.ToString() + " " + patient.Surname + " " + patient.Name + "/";
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            return folder;
        }

        /// <summary>
        /// Copies the counts and the average time into DotResultHelper as strings. The elapsed time
        /// is always printed as a fixed 60 seconds, whatever the result holds.
        /// </summary>
        public void DotResults(ResultData result, Patient patient)
        {
            try
            {
                log.Trace("Dot Result Print Called");
                var helper = new DotResultHelper();
                helper.correctAnswers = result.correctAnswers.ToString();
                helper.wrongAnswers = result.wrongAnswers.ToString();
                helper.date = result.date;
                helper.timeAverage = result.averageTime.ToString() + " milisekund";
                helper.timeElapsed = "60 sekund";

                //Print the results
                var docPrinter = new DocPrinter(printPath);
                // The age is computed at print time, so a report printed later shows the patient's
                // age on that day, not on the test date.
                docPrinter.DotResultsPdf(helper, patient, calculateAge(patient), version);

            }
            catch (Exception e)
            {
                // The exception is only logged, so callers can't tell that no PDF was produced.
                log.Error("DotResults Failed", e);
            }
        }

        /// <summary>
        /// Besides the summary numbers, this report needs the per-question SurrealityTable, which
        /// is turned into a 40-entry list of answer labels.
        /// </summary>
        public void SurrealityResults(ResultData result, SurrealityTable sTable, Patient patient)
        {
            try
            {
                log.Trace("Surreality Results PDF Data Compiler Called");
                var docPrinter = new DocPrinter(printPath);
                var helper = new SurrealityResultHelper();
                helper.date = result.date;
                helper.correctAnswers = result.correctAnswers.ToString();
                helper.averageWrongTime = result.averageWrongTime.ToString() + " milisekund";
                helper.averageCorrectTime = result.averageCorrectTime.ToString() + " milisekund";
                helper.TimeElapsed = result.reactionTime.ToString() + " milisekund";
                helper.averageTime = result.averageTime.ToString() + " milisekund";
                helper.wrongAnswers = result.wrongAnswers.ToString();
                // If sTable is null, convertList logs the error and returns null, and that null is
                // put into the helper.
                helper.results = convertList(sTable);

                docPrinter.SurrealityResultsPdf(helper, patient, calculateAge(patient), version);

            }
            catch(Exception e)
            {
                log.Error("Surreality Results PDF Data Compiler failed", e);
            }
        }

        /// <summary>
        /// Reads answer1 through answer40 in order, so index i holds question i+1. A null sTable
        /// throws on the first read, which is logged and turns into a null return rather than a
        /// partial list.
        /// </summary>
        public List<string> convertList(SurrealityTable sTable)
        {
            var results = new List<string>();

            try
            {
                log.Trace("PDF Data Compiler - surreality tale creation called");
                results.Add(getString(sTable.answer1));
                results.Add(getString(sTable.answer2));
                results.Add(getString(sTable.answer3));
                results.Add(getString(sTable.answer4));
                results.Add(getString(sTable.answer5));
                results.Add(getString(sTable.answer6));
                results.Add(getString(sTable.answer7));
                results.Add(getString(sTable.answer8));
                results.Add(getString(sTable.answer9));
                results.Add(getString(sTable.answer10));
                results.Add(getString(sTable.answer11));
                results.Add(getString(sTable.answer12));
                results.Add(getString(sTable.answer13));
                results.Add(getString(sTable.answer14));
                results.Add(getString(sTable.answer15));
                results.Add(getString(sTable.answer16));
                results.Add(getString(sTable.answer17));
                results.Add(getString(sTable.answer18));
                results.Add(getString(sTable.answer19));
                results.Add(getString(sTable.answer20));
                results.Add(getString(sTable.answer21));
                results.Add(getString(sTable.answer22));
                results.Add(getString(sTable.answer23));
                results.Add(getString(sTable.answer24));
                results.Add(getString(sTable.answer25));
                results.Add(getString(sTable.answer26));
                results.Add(getString(sTable.answer27));
                results.Add(getString(sTable.answer28));
                results.Add(getString(sTable.answer29));
                results.Add(getString(sTable.answer30));
                results.Add(getString(sTable.answer31));
                results.Add(getString(sTable.answer32));
                results.Add(getString(sTable.answer33));
                results.Add(getString(sTable.answer34));
                results.Add(getString(sTable.answer35));
                results.Add(getString(sTable.answer36));
                results.Add(getString(sTable.answer37));
                results.Add(getString(sTable.answer38));
                results.Add(getString(sTable.answer39));
                results.Add(getString(sTable.answer40));

                return results;
            }
            catch(Exception e)
            {
                log.Error("PDF Data Compiler - surreality tale creation called failed", e);
                return null;
            }
        }

        /// <summary>
        /// True gives the correct-answer label and false the wrong-answer label. The fallback label
        /// can only be returned if logging throws.
        /// </summary>
        public string getString(bool input)
        {
            try
            {
                log.Trace("PDF Data Compiler - convert bool to string called");
                if (input)
                {
                    return "poprawna";
                }
                return "błędna";
            }
            catch(Exception e)
            {
                log.Error("PDF Data Compiler - convert bool to string failed", e);
                return "brak danych";
            }

        }

        /// <summary>
        /// Maps averageFirstReactionTime to the first-reaction figure and correctAnswers to correct
        /// sequences; wrongAnswers isn't printed.
        /// </summary>
        public void SquaresResults(ResultData result, Patient patient)
        {
            try
            {
                log.Trace("PDF Data Compiler - Sqares Results called");
                var docPrinter = new DocPrinter(printPath);
                var helper = new SquaresResultHelper();
                helper.averageFirstReaction = result.averageFirstReactionTime.ToString() + " miliseknud";
                helper.averageTime = result.averageTime.ToString() + " miliseknud";
                helper.correctLayouts = result.correctLayouts.ToString();
                helper.correctSequences = result.correctAnswers.ToString();
                helper.date = result.date;

                docPrinter.SquaresResultsPdf(helper, patient, calculateAge(patient), version);
            }
            catch(Exception e)
            {
                log.Error("PDF Data Compiler - squares results failed", e);
            }
        }

        //Computerised Constant Monitor Results
        public void CMResults(ResultData result, Patient patient)
        {
            // Serves both constant monitor variants: wrongAnswers becomes the overreaction count
            // and noReaction the missed-reaction count.
            try
            {
                log.Trace("PDF Data Compiler - constant monitor results called");
                var docPrinter = new DocPrinter(printPath);
                var helper = new ConstantMonitorResultHelper();
                helper.averageTime = result.averageTime.ToString() + " milisekund";
                helper.correctAnswers = result.correctAnswers.ToString();
                helper.date = result.date;
                helper.noReaction = result.noReaction.ToString();
                helper.overreact = result.wrongAnswers.ToString();

                // Exactly "CM" selects the first variant's title, and any other value, including
                // other casing, selects the second. A null testType throws here, so the report is
                // skipped after logging.
                if (result.testType.Equals("CM"))
                {
                    helper.testType = "Test Ciągłego Wykonywania I";
                }
                else
                {
                    helper.testType = "Test Ciągłego Wykonywania II";
                }


                docPrinter.ConstantMonitorResultsPdf(helper, patient, calculateAge(patient), version);

            }
            catch (Exception e)
            {
                log.Error("PDF Data Compiler - constant monitor results failed", e);
            }
        }
    }
}
