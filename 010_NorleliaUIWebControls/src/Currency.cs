namespace Norlelia.UI.WebControls {
	#region Using Directives

	using System;
	using System.Text;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Store;
	using Norlelia.UI.WebControls.Controls;
	using DB = Norlelia.Core.DB;

	#endregion

	[Serializable]
	public class Currency {
		/// <summary>
		/// Уникальный идентификатор валюты.
		/// </summary>
		public Guid UId {
			get; set;
		}
		/// <summary>
		/// Краткое наименоание валюты.
		/// </summary>
		public string ShortName {
			get; set;
		}
		/// <summary>
		/// Полное наименование валюты.
		/// </summary>
		public string Caption {
			get; set;
		}
		/// <summary>
		/// Международный код валюты по стандарту ISO 4217.
		/// </summary>
		public string Code {
			get; set;
		}
		/// <summary>
		/// Символ валюты.
		/// </summary>
		public string Symbol {
			get; set;
		}
		/// <summary>
		/// Позиция символа.
		/// </summary>
		public SymbolPositions SymbolPosition {
			get; set;
		}
		/// <summary>
		/// Возвращает справочник валют в формате JSON, где хранятся:
		/// uid - идентификатор записи;
		/// shortName -  Краткое наименоание валюты;
		/// symbol - символ валюты;
		/// code - международный код валюты;
		/// rate - курс по отношению к базовой валюте;
		/// symbolPosition - позиция символа валюты.
		/// </summary>
		/// <param name="userConnection">Пользовательское подключение <see cref="UserConnection"/></param>
		/// <returns>Справочник валют в формате JSON</returns>
		public static string GetCurrencies(UserConnection userConnection) {
			// The list is built once per application cache and then served from it; rates added
			// later are not seen until the "CurrenciesList" entry is cleared.
			var cache = Store.Cache[CacheLevel.Application].WithLocalCaching("Currency");
			if (cache["CurrenciesList"] != null) {
				return cache["CurrenciesList"].ToString();
			}
			// Correlated subquery: for each currency, the rate whose StartDate is the latest of
			// that currency's rates starting no later than today.
			var rateSelect = new Select(userConnection)
				.Column("Rate")
				.From("CurrencyRate")
				.Where("CurrencyRate", "CurrencyId")
					.IsEqual("Currency", "Id")
				.And("CurrencyRate", "StartDate")
					.IsEqual(new Select(userConnection)
						.Column(Func.Max("SubCurrencyRate", "StartDate"))
						.From("CurrencyRate").As("SubCurrencyRate")
						.Where("SubCurrencyRate", "CurrencyId")
							.IsEqual("CurrencyRate", "CurrencyId")
						.And("SubCurrencyRate", "StartDate")
							.IsLessOrEqual(Column.Parameter(DateTime.Today)) as Select);
			var select = new Select(userConnection)
				.Column("Currency", "Id")
				.Column("Currency", "ShortName")
				.Column("Currency", "Symbol")
				.Column("Currency", "Code")
				.Column(rateSelect).As("Rate")
				.Column("Currency", "CurrecySymbolPosition")
				.From("Currency");
			var jsonBuilder = new StringBuilder("[");
			bool hasData = false;
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (var reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						if (hasData) {
							jsonBuilder.Append(",");
						}
						jsonBuilder.Append("{");
						// Property names are written unquoted, so the output is a JavaScript
						// literal rather than strict JSON; the client side reads it as such.
						jsonBuilder.Append("uid:");
						jsonBuilder.Append(Json.Serialize(reader[0]));
						jsonBuilder.Append(", shortName:");
						jsonBuilder.Append(Json.Serialize(reader[1]));
						jsonBuilder.Append(", symbol:");
						jsonBuilder.Append(Json.Serialize(reader[2]));
						jsonBuilder.Append(", code:");
						jsonBuilder.Append(Json.Serialize(reader[3]));
						jsonBuilder.Append(", rate:");
						// A currency with no rate rows gets 1, the same as the base currency.
						jsonBuilder.Append(Json.Serialize(
							reader[4].Equals(DBNull.Value) ? 1d : reader[4]));
						jsonBuilder.Append(", symbolPosition:");
						// A missing position defaults to Left; a stored value that is not a
						// SymbolPositions name makes Enum.Parse throw and nothing is cached.
						var symbolPosition = reader[5].Equals(DBNull.Value)
							? SymbolPositions.Left
							: (SymbolPositions) Enum.Parse(typeof(SymbolPositions),
								reader[5].ToString());
						jsonBuilder.Append(Json.Serialize(symbolPosition.ToString().ToLowerInvariant()));
						jsonBuilder.Append("}");
						hasData = true;
					}
				}
			}
			// With no currencies the result is "[]", and that empty list is cached too.
			jsonBuilder.Append("]");
			string result = jsonBuilder.ToString();
			cache["CurrenciesList"] = result;
			return result;
		}
	}

	/// <summary>
	/// Значение мультивалютного поля сущности бизнес-объекта.
	/// </summary>
	[Serializable]
	public sealed class MultiCurrencyValue {
		private static readonly decimal DefaultRate = 1.0M;
		private static readonly decimal DefaultCurrentCurrencyValue = 0.0M;
		private static readonly decimal DefaultBaseCurrencyValue = 0.0M;
		private static readonly Guid _defaultCurrentCurrencyUId = Guid.Empty;

		private UserConnection _userConnection;
		private Guid _currentCurrencyUId = _defaultCurrentCurrencyUId;
		private decimal _rate = DefaultRate;
		private decimal _baseCurrencyValue = DefaultBaseCurrencyValue;
		private decimal _currentCurrencyValue = DefaultCurrentCurrencyValue;

		#region Constructors: Public

		/// <summary>
		/// Empty currency, rate 1, both amounts zero.
		/// </summary>
		public MultiCurrencyValue() {
			_currentCurrencyUId = _defaultCurrentCurrencyUId;
			_rate = DefaultRate;
			_currentCurrencyValue = DefaultCurrentCurrencyValue;
			_baseCurrencyValue = DefaultBaseCurrencyValue;
		}

		/// <summary>
		/// Values are stored as given, without recomputing either amount from the rate.
		/// </summary>
		public MultiCurrencyValue(Guid currentCurrencyUId, decimal rate, decimal currentCurrencyValue,
				decimal baseCurrencyValue) {
			_currentCurrencyUId = currentCurrencyUId;
			_rate = rate;
			_currentCurrencyValue = currentCurrencyValue;
			_baseCurrencyValue = baseCurrencyValue;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Пользовательское подключение.
		/// </summary>
		public UserConnection UserConnection {
			get {
				// Falls back to the connection kept in the web session, caching it here; outside a
				// request it stays null.
				if (_userConnection == null && HttpContext.Current != null) {
					return _userConnection = HttpContext.Current.Session["UserConnection"] as UserConnection;
				}
				return _userConnection;
			}
			set { _userConnection = value; }
		}

		/// <summary>
		/// Идентификатор собственной валюты.
		/// </summary>
		public Guid CurrentCurrencyUId {
			get { return _currentCurrencyUId; }
			set {
				_currentCurrencyUId = value;
				// Reads the property, so the session fallback is used when no connection was set.
				Rate = GetRate(_currentCurrencyUId, UserConnection);
			}
		}

		/// <summary>
		/// Курс.
		/// </summary>
		public decimal Rate {
			get { return _rate; }
			set {
				_rate = value;
				// The base amount is kept and the current amount is recomputed: base 100 with rate
				// 2.5 gives 250.
				_currentCurrencyValue = _baseCurrencyValue * _rate;
			}
		}

		/// <summary>
		/// Базовое поле валюты.
		/// </summary>
		public decimal BaseCurrencyValue {
			get { return _baseCurrencyValue; }
			set {
				_baseCurrencyValue = value;
				_currentCurrencyValue = _baseCurrencyValue * Rate;
			}
		}

		/// <summary>
		/// Собственное поле валюты.
		/// </summary>
		public decimal CurrentCurrencyValue {
			get { return _currentCurrencyValue; }
			set {
				_currentCurrencyValue = value;
				// Rate 0 throws DivideByZeroException here.
				_baseCurrencyValue = _currentCurrencyValue / Rate;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Возвращает курс валюты, активный на текущий момент.
		/// </summary>
		/// <param name="currencyUId">Идентификатор валюты, курс которой возвращается.</param>
		/// <param name="userConnection">Пользовательское подключение.</param>
		/// <returns>Курс валюты.</returns>
		public static decimal GetRate(Guid currencyUId, UserConnection userConnection) {
			// No connection or empty currency means rate 1.
			if ((userConnection == null) || (currencyUId.IsEmpty())) {
				return DefaultRate;
			}
			var select = new Select(userConnection)
				.Top(1)
					.Column("StartDate")
					.Column("Division").As("Division")
					.Column("Rate").As("Rate")
				.From("CurrencyRate")
				.Where("StartDate").IsLessOrEqual(Column.Parameter(DateTime.Today))
				.And("CurrencyId").IsEqual(Column.Parameter(currencyUId))
				.OrderByDesc("StartDate")
				as Select;
			var entSchemeManager  = userConnection.GetSchemaManager("EntitySchemaManager")
				as EntitySchemaManager;
			var esq = new EntitySchema(entSchemeManager);
			var rates = new EntityCollection(userConnection, esq);
			using (var dbExecutor = userConnection.EnsureDBConnection()) {
				using (var reader = select.ExecuteReader(dbExecutor)) {
					rates.Load(reader);
				}
			}
			if (rates.Count > 0) {
				// Rate is stored per Division units; division 0 is treated as rate 1 instead of
				// dividing by zero.
				var division = rates[0].GetTypedColumnValue<int>("Division");
				if (division == 0) {
					return DefaultRate;
				}
				var rate = rates[0].GetTypedColumnValue<decimal>("Rate");
				// Not rounded: rate 3, division 100 gives 0.03, and 1 per 1000 gives 0.001.
				var newRate = rate / division;
				return newRate;
			}
			return DefaultRate;
		}

		#endregion
	}

}
