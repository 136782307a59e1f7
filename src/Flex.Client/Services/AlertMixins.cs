/*
 * Wraps a SweetAlert2 service to show toasts, a loading dialog and error popups, and turns a JSend
 * server response into an error popup. The JSend overload logs any server exception and picks one
 * of two layouts. It then hands a message, html and popup class to the general error overload,
 * which builds the options, applies the caller's configure action last and fires the popup.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Validation;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Components;

namespace Flex.Client.Services
{
	public class AlertMixins : IAlertMixins
	{
		private readonly SweetAlertService _swal;
		private readonly ILogger<AlertMixins> _logger;

		public AlertMixins(
			SweetAlertService swal,
			ILogger<AlertMixins> logger)
		{
			_swal = swal;
			_logger = logger;
		}

		/// <summary>
		/// Exposes the underlying service so callers can fire alerts that have no helper here.
		/// </summary>
		public SweetAlertService Service => _swal;

		/// <summary>
		/// Each call builds a fresh mixin: a top-end toast with no confirm button that closes after
		/// 5000 ms and shows a progress bar.
		/// </summary>
		public SweetAlertMixin Toast()
		{
			const int toastDuration = 5000; // 5 seconds
			return _swal.Mixin(new SweetAlertOptions
			{
				Toast = true,
				Position = SweetAlertPosition.TopEnd,
				ShowConfirmButton = false,
				Timer = toastDuration,
				TimerProgressBar = true
			});
		}

		public void DisplayToast(string? title = null, string? message = null, SweetAlertIcon? icon = null)
		{
			var toast = Toast();
			// Null arguments are passed straight through; the null-forgiving operators only
			// silence warnings.
			toast.FireAsync(title!, message, icon!);
		}

		/// <summary>
		/// Shows a spinner once the dialog opens and blocks dismissal by outside click, Enter or
		/// Escape, so the dialog stays until it is closed in code. The receiver component is handed
		/// to the callback.
		/// </summary>
		public SweetAlertMixin Loading(ComponentBase? receiver = null)
		{
			return _swal.Mixin(new SweetAlertOptions
			{
				DidOpen = new SweetAlertCallback(async () => await _swal.ShowLoadingAsync(), receiver),
				AllowOutsideClick = false,
				AllowEnterKey = false,
				AllowEscapeKey = false
			});
		}

		public void DisplayError(string message, string? html = null, Action<SweetAlertOptions>? configure = null)
		{
			// An empty custom class means the overload below sets no popup class.
			this.DisplayError(message, html, String.Empty, configure);
		}

		public void DisplayError(
			string message, 
			string? html = null, 
			string? customClass = null,
			Action<SweetAlertOptions>? configure = null)
		{
			// Without html the popup has the generic "Ouch!" title and the message as text. With
			// html the message becomes the title and the text is blank.
			var options = new SweetAlertOptions
			{
				Title = String.IsNullOrEmpty(html) ? "Ouch!" : message,
				Text = String.IsNullOrEmpty(html) ? message : String.Empty,
				Html = html,
				Icon = SweetAlertIcon.Error,
				ShowConfirmButton = false,
				ShowCancelButton = true,
				CancelButtonText = "Close"
			};

			if (!String.IsNullOrEmpty(customClass))
			{
				options.CustomClass = new SweetAlertCustomClass
				{
					Popup = customClass
				};
			}

			// Runs after the defaults and the custom class are set, so a caller can override any
			// option.
			configure?.Invoke(options);

			_swal.FireAsync(options);
		}

		public void DisplayError(JSendResponse response, Action<SweetAlertOptions>? configure = null)
		{
			// log the info
			if (!string.IsNullOrEmpty(response.Exception))
			{
				_logger.LogError("Error response from server\r\n{0}", response.Exception);
			}

			var message = string.Empty;
			var html = string.Empty;
			var customClass = string.Empty;
			// Validation failures become one list item per error with its HTML-encoded message.
			// The field name is shown only when it does not end in Id or Key, so a field named
			// CardholderId is hidden. The message stays empty, so the popup title is blank.
			if (response.HasFailedValidation())
			{
				var detail = new System.Text.StringBuilder("<ul class=\"list-group list-group-flush\">");
				var messages = response.Deserialize<ValidationError[]>();
				foreach (var vm in messages!)
				{
					detail.AppendLine("<li class=\"list-group-item\">");
					detail.AppendLine("<h5 class=\"text-justify\">");
					detail.AppendLine(System.Net.WebUtility.HtmlEncode(vm.Message));
					detail.AppendLine("</h5>");
					if (!vm.Field.EndsWith("Id") && !vm.Field.EndsWith("Key"))
					{
						detail.AppendLine($"<small class=\"d-flex justify-content-start\">{System.Net.WebUtility.HtmlEncode(vm.Field)}</small>");
					}

					detail.AppendLine("</li>");
				}

				detail.AppendLine("</ul>");
				html = detail.ToString();
			}
			else if (response.HasFailed() || response.HasError())
			{
				// Falls back to the text of Data when the response has no message.
				message = response.Message ?? response.Data.ToString();
				if (!string.IsNullOrEmpty(response.FormattedException))
				{
					// A server stack trace widens the popup and shows the encoded trace in a
					// preformatted block.
					customClass = "swal-wide";
					var detail = new System.Text.StringBuilder();
					detail.AppendLine("<div class=\"error-log\">");
					detail.AppendLine("<pre id=\"ErrorDetail\">");
					detail.AppendLine(System.Net.WebUtility.HtmlEncode(response.FormattedException));
					detail.AppendLine("</pre>");
					detail.AppendLine("</div>");
					html = detail.ToString();
				}
			}
			else
			{
				// Responses that neither failed nor errored show nothing.
				return;
			}

			DisplayError(message, html, customClass, configure);
		}
	}
}
