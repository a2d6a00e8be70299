/*
 * Holds one Surreality test's per-question outcomes as 40 boolean flags.
 * ResultDataCompilator.convertList reads them in order, answer1 through answer40, and maps true to
 * the correct-answer label for the PDF report.
 */
namespace Immediate.Orvar.Data.DataObjects
{
    /// <summary>
    /// Each field is read by name in convertList, so adding or removing a property changes nothing
    /// in reports unless convertList changes too.
    /// </summary>
    public class SurrealityTable
    {
        /// <summary>
        /// Numbering starts at 1: answerN ends up at index N-1 of the converted list.
        /// </summary>
        public bool answer1 { get; set; }
        public bool answer2 { get; set; }
        public bool answer3 { get; set; }
        public bool answer4 { get; set; }
        public bool answer5 { get; set; }
        public bool answer6 { get; set; }
        public bool answer7 { get; set; }
        public bool answer8 { get; set; }
        public bool answer9 { get; set; }
        public bool answer10 { get; set; }
        public bool answer11 { get; set; }
        public bool answer12 { get; set; }
        public bool answer13 { get; set; }
        public bool answer14 { get; set; }
        public bool answer15 { get; set; }
        public bool answer16 { get; set; }
        public bool answer17 { get; set; }
        public bool answer18 { get; set; }
        public bool answer19 { get; set; }
        public bool answer20 { get; set; }
        public bool answer21 { get; set; }
        public bool answer22 { get; set; }
        public bool answer23 { get; set; }
        public bool answer24 { get; set; }
        public bool answer25 { get; set; }
        public bool answer26 { get; set; }
        public bool answer27 { get; set; }
        public bool answer28 { get; set; }
        public bool answer29 { get; set; }
        public bool answer30 { get; set; }
        public bool answer31 { get; set; }
        public bool answer32 { get; set; }
        public bool answer33 { get; set; }
        public bool answer34 { get; set; }
        public bool answer35 { get; set; }
        public bool answer36 { get; set; }
        public bool answer37 { get; set; }
        public bool answer38 { get; set; }
        public bool answer39 { get; set; }
        public bool answer40 { get; set; }
    }
}
