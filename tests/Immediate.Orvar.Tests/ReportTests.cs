/*
 * Tests of ResultDataCompilator. The first writes a PDF report for each of the five tests into the
 * patient's folder, then reads them back through the results view model and PdfPig. The second
 * checks the age computed from a birthday. A report's file name is the date string, a space, the
 * test's Polish name and .pdf. The report folder and the patient are removed in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Dopdf.TemporaryHelpers;
using Immediate.Orvar.Data;
using Immediate.Orvar.Data.DataObjects;
using Immediate.Orvar.Models;
using Immediate.Orvar.ViewModel;
using UglyToad.PdfPig;
using Xunit;

namespace Immediate.Orvar.Tests
{
    public class ReportTests
    {
        [Fact]
        public void EachTestWritesItsReportAndTheResultsListShowsIt()
        {
            var service = new OrvarService();
            var patient = OrvarServiceTests.NewPatient();
            patient.Id = service.Save(patient);
            var compilator = new ResultDataCompilator();
            var folder = compilator.GetFolder(patient);
            try
            {
                // The date as the test view models write it.
                var date = DateTime.Now.ToString("dd\\.MM\\.yyyy HH\\;mm");
                compilator.DotResults(new ResultData { date = date, correctAnswers = 17, wrongAnswers = 21, averageTime = 345 }, patient);
                compilator.SquaresResults(new ResultData { date = date, correctAnswers = 4, correctLayouts = 6, averageTime = 900, averageFirstReactionTime = 700 }, patient);
                // Only answers 1, 39 and 40 are set and the rest stay false, so the report has
                // rows of both kinds to mark.
                compilator.SurrealityResults(new ResultData { date = date, correctAnswers = 30, wrongAnswers = 9, reactionTime = 60000 }, new SurrealityTable { answer1 = true, answer39 = true, answer40 = true }, patient);
                // CMResults picks the report by testType: CM writes the one whose name ends in I,
                // CM2 the one ending in II.
                compilator.CMResults(new ResultData { date = date, testType = "CM", correctAnswers = 12 }, patient);
                compilator.CMResults(new ResultData { date = date, testType = "CM2", correctAnswers = 11 }, patient);

                var names = new[] { "Monitorowanie", "kwadraty", "Niedorzeczność", "Test Ciągłego Wykonywania I", "Test Ciągłego Wykonywania II" };
                // File names embed the date string, which puts a semicolon between hours and
                // minutes because a colon is not allowed in a Windows file name.
                foreach (var name in names)
                    Assert.True(File.Exists(Path.Combine(folder, date + " " + name + ".pdf")), name);

                var results = new ResultsViewModel { CurrentPatient = patient };
                // Raports holds one entry per report file, with Test as its name part; sorting
                // both sides makes the order of the listing irrelevant.
                Assert.Equal(names.OrderBy(x => x), results.Raports.Select(x => x.Test).OrderBy(x => x));
                // Each entry's date keeps only the first ten characters, the day, month and year,
                // and drops the time.
                Assert.All(results.Raports, x => Assert.Equal(date.Substring(0, 10), x.Date));

                using (var pdf = PdfDocument.Open(Path.Combine(folder, date + " Monitorowanie.pdf")))
                {
                    var text = string.Join(" ", pdf.GetPages().Select(x => x.Text));
                    Assert.Contains(patient.Surname, text);
                    // The average time of 345 is printed in milliseconds.
                    Assert.Contains("345 milisekund", text);
                    Assert.Contains("Immediate Orvar 1.0.0", text);
                }
                using (var pdf = PdfDocument.Open(Path.Combine(folder, date + " Niedorzeczność.pdf")))
                {
                    var text = string.Join(" ", pdf.GetPages().Select(x => x.Text));
                    Assert.Contains("kot z rogami", text);
                    // The fortieth scored item has its row too.
                    Assert.Contains("kot z ryjem", text);
                    Assert.Contains("poprawna", text);
                    Assert.Contains("błędna", text);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
                service.Delete(patient);
            }
        }

        [Fact]
        public void CalculateAgeCountsYearsMonthsAndThirtyDayDays()
        {
            var compilator = new ResultDataCompilator();
            var now = DateTime.Now;
            var thisMonth = new DateTime(now.Year, now.Month, 1);
            // The day is capped at 28 so it exists in every month used; the day difference is then
            // the current day minus that capped day.
            var day = Math.Min(now.Day, 28);
            // The birthday string is day.month.year with no zero padding.
            Func<DateTime, int, PatientAge> age = (month, d) => compilator.calculateAge(new Patient { Birthday = d + "." + month.Month + "." + month.Year });

            // Birthday still ahead this year (in December: eleven months past January's).
            var ahead = age(thisMonth.AddMonths(-(30 * 12 + 11)), day);
            Assert.Equal(new[] { 30, 11, now.Day - day }, new[] { ahead.years, ahead.months, ahead.days });

            // Birthday later this month.
            if (now.Day < 28)
            {
                // A birthday one day after today's date, thirty years back, falls one day short of
                // thirty years: for example, today the 10th and birthday the 11th give 29 years,
                // 11 months and 29 days, the missing day taken from a thirty-day month.
                var later = age(thisMonth.AddYears(-30), now.Day + 1);
                Assert.Equal(new[] { 29, 11, 29 }, new[] { later.years, later.months, later.days });
            }

            // Birthday already passed this year.
            var passed = age(thisMonth.AddMonths(-(40 * 12 + 3)), day);
            // Forty years and three months back, on a day not after today, gives exactly 40 years,
            // 3 months and the day difference.
            Assert.Equal(new[] { 40, 3, now.Day - day }, new[] { passed.years, passed.months, passed.days });

            // An all-zero birthday must yield zero years, months and days instead of throwing.
            var unreadable = compilator.calculateAge(new Patient { Birthday = "00.00.0000" });
            Assert.Equal(new[] { 0, 0, 0 }, new[] { unreadable.years, unreadable.months, unreadable.days });
        }
    }
}
