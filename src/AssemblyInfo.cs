using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Views.Test")]
[assembly: InternalsVisibleTo("ViewModels.Test")]
[assembly: SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Empty catches mostly used for openning links or notifications that may not work.")]
