/*
 * Wraps a news item for display, choosing the Sv or En variant of each text through
 * LocUtil.LocaleString. Every member tolerates a null item. The view switches between simple and
 * detailed layouts depending on whether a detailed body exists.
 */
using AlbeNor.Model.API.News;

namespace PriroBex.Core.Presentation.News
{
    public class NewsViewModel
    {
        private readonly NewsDTO _News;

        public NewsViewModel(NewsDTO news)
        {
            _News = news;
        }

        public string Guid => _News?.Guid;

        public string Subject => Util.LocUtil.LocaleString(_News?.SubjectSv, _News?.SubjectEn);

        public string Body => Util.LocUtil.LocaleString(_News?.BodySv, _News?.BodyEn);

        public string DetailedBody => Util.LocUtil.LocaleString(_News?.DetailedBodySv, _News?.DetailedBodyEn);

        public string Link => Util.LocUtil.LocaleString(_News?.LinkSv, _News?.LinkEn);

        public string LinkTitle => Util.LocUtil.LocaleString(_News?.LinkTitleSv, _News?.LinkTitleEn);

        /// <summary>
        /// When no detailed link title is found, the plain link title is used instead.
        /// </summary>
        public string LinkDetailedTitle => Util.LocUtil.LocaleString(_News?.LinkDetailedTitleSv, _News?.LinkDetailedTitleEn) ?? LinkTitle;

        public double BodyFontSize
        {
            get
            {
                // A null body counts as length 0; bodies over 110 characters get the Small font,
                // for example 111 characters gives Small and 110 gives Medium.
                var length = Body?.Length ?? 0;
                if (length > 110)
                {
                    return Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Small, typeof(Xamarin.Forms.Label));
                }

                return Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Medium, typeof(Xamarin.Forms.Label));
            }
        }

        /// <summary>
        /// A null news item is never dismissable.
        /// </summary>
        public bool CanDismiss => _News?.IsDismissable ?? false;

        public bool HasLink => !string.IsNullOrEmpty(Link);

        public bool IsSimpleView => !IsDetailedView;

        public bool IsDetailedView => !string.IsNullOrEmpty(DetailedBody);
    }
}
