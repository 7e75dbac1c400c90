namespace Norlelia.UI.WebControls {
	using System.Web;

	/// <summary>
	/// Обертка над HttpApplication.
	/// </summary>
	public class HttpApplicationWrap {

		#region Fields: Private

		private HttpApplication _application;

		#endregion

		#region Constructors: Internal

		/// <summary>
		/// Leaves the application null. The base accessors below would then throw
		/// NullReferenceException, so such instances only work through overridden events.
		/// </summary>
		internal HttpApplicationWrap() { }

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="application">Экземпляр обрабатываемого приложения.</param>
		public HttpApplicationWrap(HttpApplication application) {
			_application = application;
		}
		#endregion

		#region Events: Public

		/// <summary>
		/// Событие получения состояния сессии.
		/// </summary>
		public virtual event System.EventHandler PostAcquireRequestState {
			// Handlers are attached straight to the application. They receive it, not this
			// wrapper, as sender, and removing one needs the same delegate.
			add {
				_application.PostAcquireRequestState += value;
			}
			remove {
				_application.PostAcquireRequestState -= value;
			}
		}		
		
		/// <summary>
		/// Событие - все заголовки ответа готовы к отправке.
		/// </summary>
		public virtual event System.EventHandler PreSendRequestHeaders {
			add {
				_application.PreSendRequestHeaders += value;
			}
			remove {
				_application.PreSendRequestHeaders -= value;
			}
		}

		/// <summary>
		/// Событие освобождения состояния сессии.
		/// </summary>
		public virtual event System.EventHandler ReleaseRequestState {
			add {
				_application.ReleaseRequestState += value;
			}
			remove {
				_application.ReleaseRequestState -= value;
			}
		}

		/// <summary>
		/// Событие, вызывающее перед выполнением HTTP обработчика.
		/// </summary>
		public virtual event System.EventHandler PreRequestHandlerExecute {
			add {
				_application.PreRequestHandlerExecute += value;
			}
			remove {
				_application.PreRequestHandlerExecute -= value;
			}
		}
		#endregion

	}
}
