/*
 * Carries one result record as string fields plus a list of string results.
 */
using System;
using System.Collections.Generic;

namespace Dopdf.TemporaryHelpers
{
    public class SurrealityResultHelper
    {
        public String date { get; set; }
        public String TimeElapsed { get; set; }
        public String correctAnswers { get; set; }
        public String wrongAnswers { get; set; }
        public String averageTime { get; set; }
        public String averageCorrectTime { get; set; }
        public String averageWrongTime { get; set; }
        /// <summary>
        /// Starts as null rather than an empty list, so callers must assign a list before adding
        /// entries.
        /// </summary>
        public List<string> results { get; set; }
    }
}
