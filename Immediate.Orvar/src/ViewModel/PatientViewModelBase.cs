/*
 * Empty abstract base shared by the patient list and patient form view models; it adds nothing to
 * ViewModelBase.
 */
using GalaSoft.MvvmLight;

using Immediate.Orvar.Data.Interfaces;
using GalaSoft.MvvmLight.Command;

namespace Immediate.Orvar.ViewModel {
    public abstract class PatientViewModelBase : ViewModelBase {
        
        protected PatientViewModelBase()
        {

        }
    }
}
