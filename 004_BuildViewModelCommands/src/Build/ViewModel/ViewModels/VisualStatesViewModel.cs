/*
 * Wraps one VisualStateProperties instance, created by the field initializer and exposed
 * read-only; the constructor adds nothing.
 */
namespace Build.ViewModel.ViewModels
{
    using Build.Common.PropertyClasses;

    public class VisualStatesViewModel
    {
        private readonly VisualStateProperties _visualStates = new VisualStateProperties();

        public VisualStatesViewModel()
        {
        }

        public VisualStateProperties VisualStates
        {
            get { return _visualStates; }
        }
    }
}
