/*
 * Turns one log entry into a compact JSON string for the browser console. The data decides the
 * entry type: text becomes string, any other enumerable becomes list, and everything else becomes
 * object. Enums serialize as camelCase names, and an exception is added as demystified text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Logging
{
    internal class FormattedLogObject
    {
        private static readonly JsonSerializerOptions JsonOptions;
        private readonly LogLevel _logLevel;
        private readonly object _data;
        private readonly Exception _exception;
        private readonly string _category;

        static FormattedLogObject()
        {
            // The options are built once and shared by all instances.
            JsonOptions = new JsonSerializerOptions { WriteIndented = false };
            JsonOptions.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase));
        }

        public FormattedLogObject(string category, LogLevel logLevel, object data, Exception exception)
        {
            _category = category;
            _logLevel = logLevel;
            _data = data;
            _exception = exception;
        }
     
        public override string ToString()
        {
            if (_data == null)
            {
                // Null data yields an empty string, which drops the category and exception as
                // well.
                return string.Empty;
            }

            LogObject entry;
            if(_data is string)
            {
                entry = new LogObject
                {
                    Category = _category,
                    LogLevel = _logLevel,
                    Type = LogObjectType.String,
                    Payload = (string)_data
                };
            }
            else
            {
                var isEnumerable = IsDataEnumerable(_data);
                // Payload is typed object, so the serializer writes it by its runtime type.
                entry = new LogObject
                {
                    Category = _category,
                    LogLevel = _logLevel,
                    Type = isEnumerable ? LogObjectType.List : LogObjectType.Object,
                    Payload = _data
                };
            }

            if (_exception != null)
            {
                entry.Exception = _exception.Demystify().ToString();
            }

            // E.g. category "App", level Warning, data "hi" and no exception give
            // {"category":"App","logLevel":"warning","type":"string","payload":"hi","exception":null}.
            return JsonSerializer.Serialize(entry, JsonOptions);

        }

        private bool IsDataEnumerable(object data)
        {
            // Strings are excluded because a string is itself an enumerable of characters.
            if (data == null || data is string)
            {
                return false;
            }

            if (data is IEnumerable)
            {
                return true;
            }

            return false;
        }
    }
}
