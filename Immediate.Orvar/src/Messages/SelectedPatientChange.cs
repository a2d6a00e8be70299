/*
 * Internal message that carries the newly selected Patient object.
 */
using Immediate.Orvar.Data.DataObjects;

namespace Immediate.Orvar.Messages
{
    class SelectedPatientChange
    {
        public Patient patient { get; set; }
    }
}
