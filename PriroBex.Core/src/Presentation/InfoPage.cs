/*
 * Fills the inherited menu with an about-exams entry, a report-issue entry, an optional
 * send-feedback entry and an about entry, then pushes the matching page when one is chosen.
 */
using System;
using AlbeNor.Model.API;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class InfoPage : MenuDetailPageBase
	{
		static readonly string AboutExamsEntry = "ABOUT_EXAMS";
		static readonly string ReportIssueEntry = "REPORT_ISSUE";
		static readonly string SendFeedbackIssueEntry = "SEND_FEEDBACK";
		static readonly string AboutPrirobexEntry = "ABOUT_PRIROBEX";

		public InfoPage()
		{
		}

		protected override void LoadView()
		{
			Title = PriroBexResources.Label_AboutPriroBex;
			// base.LoadView must run before the entries are added, because it replaces
			// _MenuCollection with the list bound to the view.
			base.LoadView();

			var config = ServiceFactory.Instance.ConfigService.GetConfig();

			_MenuCollection.Add(new MenuEntry
			{
				Key = AboutExamsEntry,
				Name = PriroBexResources.Label_AboutExams
			});

			_MenuCollection.Add(new MenuEntry
			{
				Key = ReportIssueEntry,
				Name = PriroBexResources.Label_ReportIssue
			});

			// The feedback entry appears only when the config and its app config exist and in-app
			// feedback is enabled.
			if (config != null && config.AppConfig != null && config.AppConfig.IsInAppFeedbackEnabled)
			{
				_MenuCollection.Add(new MenuEntry
				{
					Key = SendFeedbackIssueEntry,
					Name = PriroBexResources.Label_SendFeedback
				});
			}

			_MenuCollection.Add(new MenuEntry
			{
				Key = AboutPrirobexEntry,
				Name = PriroBexResources.Label_AboutPriroBex
			});
		}

		protected override async System.Threading.Tasks.Task DidSelectMenuEntry(MenuEntry menuEntry)
		{
			if (menuEntry == null)
			{
				return;
			}

			Page page = null;

			// Keys are compared one by one, and at most one matches because all four keys differ.
			if (AboutExamsEntry.Equals(menuEntry.Key))
			{
				page = new ExamInfoPage();
			}

			if (ReportIssueEntry.Equals(menuEntry.Key))
			{
				page = new ReportErrorPage();
			}

			if (SendFeedbackIssueEntry.Equals(menuEntry.Key))
			{
				page = new SendFeedbackPage();
			}

			if (AboutPrirobexEntry.Equals(menuEntry.Key))
			{
				page = new AboutPrirobexPage();
			}

			await Navigation.PushAsync(page);
		}
	}
}
