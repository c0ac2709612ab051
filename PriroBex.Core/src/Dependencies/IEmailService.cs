/*
 * Opens a mail draft either for a single recipient or for to, cc and bcc lists, and CanSend tells
 * whether sending is available.
 */
using System.Threading.Tasks;

namespace PriroBex.Core.Dependencies
{
	public interface IEmailService
	{
		bool CanSend { get; }
		Task ShowDraftAsync (string subject, string body, bool html, string to, string chooseMailAppTitle);
		Task ShowDraftAsync (string subject, string body, bool html, string[] to, string[] cc, string[] bcc, string chooseMailAppTitle);
	}
}
