/*
 * Shows a paged list of events, swapping the page Content among prebuilt loading, list, no-results
 * and error layouts. LoadView is left empty, so nothing is built until DelayedLoadView runs; it
 * creates the layouts, shows the loading layout and starts LoadEventsAsync. Data comes from two
 * virtual fetch methods that subclasses override. The bound collection ends with a marker row,
 * such as load-more or loading, which AddEvents and LoadMoreEventsAsync replace. _LoadingMore and
 * _HasMore decide whether tapping or scrolling to that row fetches the next page.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PriroBex.Core.Http;
using PriroBex.Core.Model;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation
{
	public class TALEventListPage : DetailPageBase
	{
		/// <summary>
		/// Bound as ItemsSource, so every Add, Insert and RemoveAt here updates the list view.
		/// Marker rows are added to it, so their types derive from TALEventMetadata.
		/// </summary>
		private ObservableCollection<TALEventMetadata> _EventsCollection = new ObservableCollection<TALEventMetadata>();
		private View listViewLayout;
		private View loadingViewLayout;
		private View noResultsViewLayout;
		private StackLayout errorViewLayout;
		private bool showLinkToTodaysExamsIfError;

		private bool _LoadingMore = false;
		private bool _HasMore = false;

		public TALEventListPage() : base()
		{
			showLinkToTodaysExamsIfError = false;
		}

		public TALEventListPage(bool showLinkToTodaysExamsIfError)
            : base()
		{
			this.showLinkToTodaysExamsIfError = showLinkToTodaysExamsIfError;
		}

		/// <summary>
		/// Clearing first leaves AddEvents an old count of zero, so it skips the marker removal.
		/// </summary>
		void SetEvents(IEnumerable<TALEventMetadata> events, bool hasMore)
		{
			_EventsCollection.Clear();
			this.AddEvents(events, hasMore);
		}

		void AddEvents(IEnumerable<TALEventMetadata> events, bool hasMore)
		{
			var oldCount = _EventsCollection.Count;

			if (events != null)
			{
				foreach (var item in events)
				{
					_EventsCollection.Add(item);
				}
			}

			// The previous trailing marker is removed only after appending, at its old index.
			// Example: [e1, e2, loading] plus e3, e4 gives [e1, e2, loading, e3, e4]; index 2 is
			// removed, then a load-more row is appended if hasMore.
			if (oldCount > 0 && _EventsCollection.ElementAt(oldCount - 1) is TALEventInternSpecial)
			{
				_EventsCollection.RemoveAt(oldCount - 1);
			}

			if (hasMore)
			{
				_EventsCollection.Add(new TALEventLoadMore());
			}

			this._HasMore = hasMore;
		}

		protected override void LoadView()
		{
			// Always delay loading the view.
		}

		protected void DelayedLoadView()
		{
			Title = PriroBexResources.Label_Exams;

			var listView = new ListView
			{
				RowHeight = UserPrefScaleHelper.RowHeight64px,
				BackgroundColor = Color.Transparent
			};

			// Zero saturation at lightness 0.5 gives a mid grey, drawn at 80 percent opacity.
			if (Device.OS == TargetPlatform.Android)
			{
				listView.SeparatorColor = Color.FromHsla(
					h: 0, s: 0, l: 0.5, a: 0.8);
			}

			listView.Header = new Label { HeightRequest = 0 };
			listView.Footer = new Label { HeightRequest = 0 };
			listView.ItemsSource = _EventsCollection;
			listView.ItemTemplate = new DataTemplate(typeof(TALEventCell));
			listView.ItemSelected += async (sender, e) =>
			{
				// Clearing SelectedItem below raises ItemSelected again with null, which this
				// check ignores.
				if (e.SelectedItem == null)
				{
					return;
				}

				if (e.SelectedItem is TALEventLoadMore)
				{
					this.LoadMoreEventsAsync();
					listView.SelectedItem = null;
					return;
				}

				if (e.SelectedItem is TALEventLoadingMore)
				{
					listView.SelectedItem = null;
					return;
				}

				// Selection is cleared before the await so the same row can be tapped again after
				// returning.
				var eventInfoPage = new TALEventInfoPage((TALEventMetadata)e.SelectedItem);
				listView.SelectedItem = null;
				await Navigation.PushAsync(eventInfoPage);
			};
			listView.ItemAppearing += (sender, e) =>
			{
				// Scrolling the load-more row into view fetches the next page, unless a fetch is
				// running or the last result reported no more.
				if (this._LoadingMore || !this._HasMore)
				{
					return;
				}

				if (e.Item is TALEventLoadMore)
				{
					this.LoadMoreEventsAsync();
				}
			};

			this.listViewLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Children = { listView } };

			this.loadingViewLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(32, 16),
				Children =
				{
					new ActivityIndicator{ IsRunning = true },
					new Label{ HorizontalTextAlignment = TextAlignment.Center, FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)), Text = PriroBexResources.TALSearch_LoadingPleaseWait }
				}
			};

			this.noResultsViewLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(32, 16),
				Children =
				{  	
					new Label{ HorizontalTextAlignment = TextAlignment.Center, FontSize= Device.GetNamedSize (NamedSize.Medium,typeof(Label)), Text = NoResultMessage }
				}
			};

			var tryAgainButton = new Button
			{
				Text = PriroBexResources.Action_TryAgain,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
				HorizontalOptions = LayoutOptions.Center
			};
			tryAgainButton.Clicked += (sender, e) =>
		   {
			   this.Content = loadingViewLayout;
			   LoadEventsAsync();
		   };

			// LoadEventsAsync writes the error text into Children.First() cast to Label, so the
			// message label must stay the first child; the optional link widgets are appended
			// after it.
			this.errorViewLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(32, 16),
				Children =
				{
					new Label{ HorizontalTextAlignment = TextAlignment.Center, FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)), Text = PriroBexResources.TALSearch_Error, TextColor = EvdevanColors.ErrorMessageColor },
					tryAgainButton
				}
			};

			if (this.showLinkToTodaysExamsIfError)
			{
				// Adds a hint label and a button that opens a fixed web page in the system
				// browser.
				var followLinkButton = new Button
				{
					Text = PriroBexResources.TALSearch_ErrorFollowLink,
					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
					HorizontalOptions = LayoutOptions.Center
				};
				followLinkButton.Clicked += (sender, e) =>
			   {
				   Device.OpenUri(new Uri("http://www.university.example/student/dagens-tentor/"));
			   };

				errorViewLayout.Children.Add(new Label
				{
					HorizontalTextAlignment = TextAlignment.Center,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					Text = PriroBexResources.TALSearch_ErrorFollowLinkIfError
				});
				errorViewLayout.Children.Add(followLinkButton);
			}

			Content = loadingViewLayout;
			LoadEventsAsync();
		}

		/// <summary>
		/// The base versions return an empty collection. LoadEventsAsync reads Events.Count, so
		/// overrides must return a collection whose Events is not null.
		/// </summary>
		protected virtual async Task<TALEventCollection> GetTALEventCollectionAsync()
		{
			return await Task.Run(() => new TALEventCollection());
		}

		protected virtual async Task<TALEventCollection> GetMoreTALEventCollectionAsync()
		{
			return await Task.Run(() => new TALEventCollection());
		}

		/// <summary>
		/// Read once, when DelayedLoadView builds the no-results label.
		/// </summary>
		protected virtual string NoResultMessage { get { return PriroBexResources.TALSearch_NoSearchResult; } }

		private async void LoadEventsAsync()
		{
			try
			{
				var events = await GetTALEventCollectionAsync();

				this.SetEvents(events.Events, events.HasMore);

				if (events.Events.Count > 0)
				{
					Content = listViewLayout;
				} else
				{
					Content = noResultsViewLayout;
				}
			} catch (HttpClientException ex)
			{
				string message = PriroBexResources.TALSearch_Error;
				// The out argument replaces the default error text with the message this helper
				// produces.
				HttpUtil.HandleAppProxyHttpClientException(ex, out message);
				HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);

				((Label)errorViewLayout.Children.First()).Text = message;
				this.Content = errorViewLayout;
			} catch (Exception ex)
			{
				HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);

				((Label)errorViewLayout.Children.First()).Text = PriroBexResources.TALSearch_Error;
				this.Content = errorViewLayout;
			}
		}

		private async void LoadMoreEventsAsync()
		{
			if (this._LoadingMore)
			{
				return;
			}

			this._LoadingMore = true;

			// Swaps the last row, the load-more marker, for a loading marker: [e1, e2, more]
			// becomes [e1, e2, more, loading], then index 2 is removed. The collection must not be
			// empty here.
			var oldCount = _EventsCollection.Count;
			_EventsCollection.Add(new TALEventLoadingMore());
			_EventsCollection.RemoveAt(oldCount - 1);

			try
			{
				var events = await GetMoreTALEventCollectionAsync();

				this.AddEvents(events.Events, events.HasMore);

				this._LoadingMore = false;
			} catch (Exception ex)
			{
				HttpUtil.HandleExceptionAfterHttpRequest(ex, Severity.Warning);

				// On failure the loading marker is replaced by a failed marker in the same way,
				// and _HasMore keeps its value. With no load-more row left, scrolling triggers no
				// further fetch.
				oldCount = _EventsCollection.Count;
				_EventsCollection.Insert(oldCount - 1, new TALEventLoadMoreFailed());
				_EventsCollection.RemoveAt(oldCount);

				this._LoadingMore = false;
			}
		}
	}
}
