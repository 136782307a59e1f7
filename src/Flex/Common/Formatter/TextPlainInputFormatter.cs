/*
 * Lets MVC bind a request body sent as text/plain to a string parameter: the constructor registers
 * that media type, CanRead accepts requests whose Content-Type starts with it, and
 * ReadRequestBodyAsync reads the whole body into one string.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;
using System.IO;
using System.Threading.Tasks;

#nullable disable

namespace Flex.Common.Formatter
{
    public class TextPlainInputFormatter : Microsoft.AspNetCore.Mvc.Formatters.InputFormatter
    {
        const string ContentType = "text/plain";

        public TextPlainInputFormatter()
        {
            SupportedMediaTypes.Add(ContentType);
        }

        public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context)
        {
            HttpRequest request = context.HttpContext.Request;
            using StreamReader reader = new StreamReader(request.Body);
            return await InputFormatterResult.SuccessAsync(await reader.ReadToEndAsync());
        }

        /// <summary>
        /// The prefix match also accepts values with parameters, such as "text/plain;
        /// charset=utf-8", and a missing Content-Type makes the null check give false.
        /// </summary>
        public override bool CanRead(InputFormatterContext context) =>
            context.HttpContext.Request.ContentType?.StartsWith(ContentType) == true;
    }
}
