/*
 * Declares a single Commit contract for autofill adapters; Preserve keeps its members from linker
 * trimming.
 */
using Xamarin.Forms.Internals;

namespace Seldenor.PasswordAutofill.Core
{
    [Preserve(AllMembers = true)]
    public interface IPasswordAutofillAdapter
    {
        void Commit();
    }
}
