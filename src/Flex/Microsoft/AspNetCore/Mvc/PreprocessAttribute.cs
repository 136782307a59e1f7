/*
 * Runs a configurable rule method against an action's arguments before the action, and turns the
 * failures it returns into a validation error response. OnActionExecutionAsync calls ProcessRule,
 * which gets the rule object from request services and fills the method's parameters by position
 * from the action arguments. It invokes the method directly or awaits it, and writes any failures
 * into model state. ProcessRule then may set context.Result to a validation failure, a 500 result
 * or a ValidateOnly success reply, and the action runs only while context.Result stays null.
 */
using FluentValidation;
using FluentValidation.AspNetCore;

using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Validation;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

using Newtonsoft.Json;

using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Microsoft.AspNetCore.Mvc
{
    /// <summary>
    /// Attribute for processing rules prior to action being fired
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PreprocessAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Looked up by exact name among the rule type's public methods; if none is found
        /// ProcessRule returns at once, skipping the model state and ValidateOnly checks. An
        /// overloaded name makes the lookup throw, which the catch below turns into a 500 result.
        /// </summary>
        public string Method { get; set; } = "Execute";

        /// <summary>
        /// Lower order runs earlier, so this filter runs before ValidateModelAttribute at -2999.
        /// </summary>
        public PreprocessAttribute() => Order = -3000;

        /// <summary>
        /// Taken from request services if registered, otherwise constructed with its constructor
        /// dependencies filled from them; null skips the rule but still runs the model state and
        /// ValidateOnly checks.
        /// </summary>
        public Type Rule { get; set; }        

        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (next == null)
            {
                throw new ArgumentNullException(nameof(next));
            }

            try
            {
                // Any exception escaping ProcessRule becomes a 400 result carrying the demystified
                // exception, and the action is skipped.
                await ProcessRule(context);
            }
            catch (Exception ex)
            {
                context.Result = new BadRequestObjectResult(ex.Demystify());

                return;
            }

            // Only when no step has set a result does the base pipeline continue to the action.
            if (context.Result == null)
            {
                await base.OnActionExecutionAsync(context, next);
            }
        }

        /// <summary>
        /// Public, so it can run on its own; it reports only through context.ModelState and
        /// context.Result.
        /// </summary>
        public async Task ProcessRule(ActionExecutingContext context)
        {
            FluentValidation.Results.ValidationResult fluentValidatorResult = null;

            if (Rule != null)
            {
                try
                {
                    var ruleInstance = ActivatorUtilities.GetServiceOrCreateInstance(context.HttpContext.RequestServices, Rule);

                    var ruleMethod = ruleInstance.GetType().GetMethod(Method);                    
                    
                    if (ruleMethod == null)
                    {
                        return;
                    }

                    // Arguments are matched to rule parameters by position in the dictionary's
                    // enumeration order, not by name.
                    var arguments = context.ActionArguments.Values.ToArray();
                    var methodParameters = ruleMethod.GetParameters();
                    var parameters = new object[methodParameters.Length];

                    for (var index = 0; index < methodParameters.Length; index++)
                    {
                        //if there are more paramters defined in the rule method then there are in the api method attempt to determine if parameter has a default value
                        if (index >= arguments.Length)
                        {                            
                            // A missing trailing argument takes the parameter's declared default,
                            // else a zeroed value-type instance (0 for int, false for bool), else
                            // null.
                            if (methodParameters[index].HasDefaultValue)
                            {
                                parameters[index] = methodParameters[index].DefaultValue;
                            }
                            else if (methodParameters[index].ParameterType.IsValueType)
                            {
                                parameters[index] = Activator.CreateInstance(methodParameters[index].ParameterType);
                            }
                            else
                            {
                                parameters[index] = null;
                            }

                            continue;
                        }

                        // A string argument is parsed as JSON into the parameter type, since
                        // nearly every type is a value type or a class; a string parameter takes
                        // the string as it is (a plain text body, as an alarm's dispatch text).
                        if (arguments[index] is String json && methodParameters[index].ParameterType != typeof(string) && (methodParameters[index].ParameterType.IsValueType || methodParameters[index].ParameterType.IsClass))
                        {
                            parameters[index] = JsonConvert.DeserializeObject(json, methodParameters[index].ParameterType);
                            continue;
                        }

                        // Any other argument is passed unchanged; a type that does not fit the
                        // parameter makes Invoke throw, which the catch below turns into a 500
                        // result.
                        parameters[index] = arguments[index];

                    }

                    // A return type exposing GetAwaiter counts as awaitable, and its result is
                    // read as a sequence of ValidationFailure.
                    if (ruleMethod.ReturnType.GetMethod("GetAwaiter") != null)
                    {
                        var awaitableResults = await ruleMethod.InvokeAsync<System.Collections.Generic.IEnumerable<FluentValidation.Results.ValidationFailure>>(ruleInstance, parameters);
                        
                        if (awaitableResults.Any())
                        {
                            fluentValidatorResult = new FluentValidation.Results.ValidationResult(awaitableResults);
                            // Adding failures with no prefix marks model state invalid for the
                            // check below.
                            fluentValidatorResult.AddToModelState(context.ModelState, null);
                        }
                    }
                    else
                    {
                        // A return that is not a failure sequence, void included, casts to null
                        // and counts as no failures.
                        var failures = ruleMethod?.Invoke(ruleInstance, parameters) as System.Collections.Generic.IEnumerable<FluentValidation.Results.ValidationFailure>;
                    
                        if (failures != null && failures.Any())
                        {
                            fluentValidatorResult = new FluentValidation.Results.ValidationResult(failures);
                            fluentValidatorResult.AddToModelState(context.ModelState, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Rule errors are logged through the session from request services and
                    // answered with a 500 result; if model state is also invalid, the check below
                    // replaces this result.
                    context.HttpContext.RequestServices.GetService<Gurock.SmartInspect.ISession<PreprocessAttribute>>().LogException("Unexpected error executing preprocessing", ex);
                    context.Result = new InternalServerErrorResult<Exception>("Unexpected error executing preprocessing", StatusCodes.Status500InternalServerError, ex);
                }
            }

            // Invalid state from binding or the rule becomes a validation failure; when the rule
            // produced failures only those are reported, otherwise the whole model state is.
            if (!context.ModelState.IsValid)
            {
                if (fluentValidatorResult == null)
                {
                    context.Result = new ValidationFailedResult(context.ModelState);
                }
                else
                {
                    context.Result = new ValidationFailedResult(fluentValidatorResult.Errors);
                }
            }

            var stringLocalizer = context.HttpContext.RequestServices.GetService<IStringLocalizer>();

            // ValidateOnly set to "true" in any letter case answers a passing validation with a
            // success message, so the action never runs; an earlier error result is kept.
            if (context.Result == null && context.HttpContext.Request.Headers["ValidateOnly"].ToString().ToLower() == "true")
            {
                context.Result = new OkResult<string>(stringLocalizer["ValidationPassed"].ToString());
            }
        }
    }
}
