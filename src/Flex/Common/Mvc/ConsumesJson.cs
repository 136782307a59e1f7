using Microsoft.AspNetCore.Mvc;
using System;

namespace Flex.Common.Mvc
{
    public class ConsumesJson : ConsumesAttribute
    {
        public ConsumesJson() :
            base(MediaTypeHeaderValues.ApplicationJson,
                new string[] { MediaTypeHeaderValues.TextJson, MediaTypeHeaderValues.ApplicationAnyJson })
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsumesAttribute"/> class.
        /// </summary>
        /// <param name="requestType">Type of a request object</param>
        /// <param name="contentType">Content type</param>
        /// <param name="otherContentTypes">Other content types</param>
        public ConsumesJson(Type requestType, string contentType, params string[] otherContentTypes) :
            base(requestType, contentType, otherContentTypes)
        { }
    }
}
