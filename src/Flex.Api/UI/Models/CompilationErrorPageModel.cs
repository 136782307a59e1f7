/*
 * Holds what a compilation error page shows: exception details and compiled content lines, both
 * read-only references to lists that start empty and get filled by adding, plus the options passed
 * in.
 */
using Flex.UI.DeveloperException;
using Flex.UI.DeveloperException.ExceptionDetails;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;

namespace Flex.UI.Models
{
    public class CompilationErrorPageModel
    {
        public IList<ExceptionDetails> ErrorDetails { get; } = new List<ExceptionDetails>();

        public IList<string> CompiledContent { get; } = new List<string>();

        public CompilationErrorPageModel(DeveloperExceptionPageOptions options)
        {
            Options = options;
        }

        public DeveloperExceptionPageOptions Options { get; }
    }
}
