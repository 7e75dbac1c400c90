namespace Norlelia.Core.ServiceModelClient
{
	using System;
	using System.Collections.Generic;
	using System.CodeDom.Compiler;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Net;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using Norlelia.Common;
	using Norlelia.Core.ServiceModelContract;

	/// <summary>Клиент-адаптер для взаимодействия с Norlelia WCF-сервисом.</summary>
	/// <remarks>Добавляет аутентификацию и подписывает вызовы методов токенами.</remarks>
	public class UserServiceClient : ClientBase<IUserService>
	{

		#region Constants: Private

		/// <summary>
		/// Both a cookie and a request header use this name; the header is copied from the cookie.
		/// </summary>
		private const string BPMCSRFTokenName = "BPMCSRF";

		#endregion

		#region Constructors: Public

		public UserServiceClient(WcfCookieCollection cookie) {
			Cookie = cookie;
		}

		public UserServiceClient(string endpointConfigurationName, WcfCookieCollection cookie)
				: base(endpointConfigurationName) {
			Cookie = cookie;
		}

		public UserServiceClient(string endpointConfigurationName, string remoteAddress, WcfCookieCollection cookie)
				: base(endpointConfigurationName, remoteAddress) {
			Cookie = cookie;
		}

		public UserServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress, WcfCookieCollection cookie)
				: base(endpointConfigurationName, remoteAddress) {
			Cookie = cookie;
		}

		public UserServiceClient(Binding binding, EndpointAddress remoteAddress, WcfCookieCollection cookie) : base(binding, remoteAddress) {
			Cookie = cookie;
		}

		#endregion

		public WcfCookieCollection Cookie {
			get;
			set;
		}

		#region Private members

		/// <summary>
		/// Uploads stream column values after a batch insert or update. The results must match the
		/// rows in order, because they are paired by position.
		/// </summary>
		private void SetEntityStreamValues(IEnumerable<EntityItem> rows, List<OperationResult> results) {
			int idx = 0;
			foreach (EntityItem row in rows) {
				// Rows with no streams still move the index forward, to keep the pairing.
				if (row.StreamColumnValues.Count == 0) {
					idx++;
					continue;
				}
				if (results[idx].Code == OperationResultCode.Success) {
					foreach (EntityColumnValueItem sv in row.StreamColumnValues) {
						var entityValue = new EntityStreamMessage {
							EntitySchemaName = row.SchemaName,
							ColumnName = sv.Name,
							EntityId = results[idx].RecordId,
							Stream = sv.StreamValue
						};
						// Rewinds so the whole stream is sent even after it was written to.
						entityValue.Stream.Position = 0;
						var res = SetEntityStreamValue(entityValue);
						sv.StreamValue.Flush();
						sv.StreamValue.Close();
						sv.StreamValue = null;
						// A failed stream upload overwrites the row's result, so a saved record
						// can still report failure.
						if (res.Code != OperationResultCode.Success) {
							results[idx].Code = res.Code;
							results[idx].Description = res.Description;
						}
					}
				} else {
					// Streams of failed rows are closed unsent, so callers never get them back
					// open.
					foreach (EntityColumnValueItem sv in row.StreamColumnValues) {
						sv.StreamValue.Flush();
						sv.StreamValue.Close();
						sv.StreamValue = null;
					}
				}
				idx++;
			}
		}

		private void SetHttpRequestProperty() {
			var httpRequestProperty = new HttpRequestMessageProperty();
			// Must run inside an operation context scope, since it writes to the current context.
			httpRequestProperty.Headers.Add(HttpRequestHeader.Cookie, Cookie);
			if (Cookie.ContainsCookie(BPMCSRFTokenName)) {
				httpRequestProperty.Headers.Add(BPMCSRFTokenName, Cookie[BPMCSRFTokenName].Value);
			}
			OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestProperty;
		}

		private void SetCookieFromHttpResponse() {
			var httpResponseMessage = OperationContext.Current.IncomingMessageProperties[HttpResponseMessageProperty.Name] as HttpResponseMessageProperty;
			// Only the first cookie pair of the Set-Cookie header is kept.
			string newCookie = httpResponseMessage.Headers[HttpResponseHeader.SetCookie];
			Cookie.Add(newCookie);
		}

		/// <summary>
		/// Runs the call in its own operation context so the request headers apply to this call
		/// only.
		/// </summary>
		private T DoRequest<T>(Func<T> operation) {
			using (var contextScope = new OperationContextScope(InnerChannel)) {
				SetHttpRequestProperty();
				T result = operation.Invoke();
				// Skipped if the call throws, so cookies only change on success.
				SetCookieFromHttpResponse();
				return result;
			}
		}

		private void DoRequest(Action operation) {
			using (new OperationContextScope(InnerChannel)) {
				SetHttpRequestProperty();
				operation.Invoke();
				SetCookieFromHttpResponse();
			}
		}

		#endregion

		/// <summary>Подготовка токена для авторизации пользователя в другом ПО</summary>
		/// <param name="userName">Логин пользователя</param>
		/// <param name="productName">Сервис, который просит</param>
		/// <param name="operationName">Операция, которую запрашивают</param>
		/// <param name="cookies">Cookies - необходимо для связи работы сервисов</param>
		/// <returns>Токен</returns>
		public string GetSignedToken(string userName, string productName, string operationName, string cookies)
		{
			return DoRequest(() => {
				return Channel.GetSignedToken(userName, productName, operationName, cookies);
			});
		}
		
		/// <summary>
		/// Проверяет работоспособность сервиса.
		/// </summary>
		/// <returns>Возвращает результат проверки работоспособности сервиса.</returns>
		public bool TryPing()
		{
			try {
				return DoRequest(() => {
					return Channel.Ping();
				});
			} catch (ProtocolException) {
				return false;
			}
		}

		#region Работа со схемами раздела

		/// <summary>
		/// Предоставляет метаданные схемы по ее id.
		/// </summary>
		/// <param name="schemaUId">Идентификатор схемы.</param>
		/// <returns>Метаданные схемы по ее id.</returns>
		public EntitySchemaItem GetEntitySchema(Guid schemaUId)
		{
			return DoRequest(() => {
				return Channel.GetEntitySchema(schemaUId);
			});
		}

		/// <summary>
		/// Предоставляет метаданные схемы по ее имени.
		/// </summary>
		/// <param name="schemaName">Имя схемы.</param>
		/// <returns>Метаданные схемы по ее имени.</returns>
		public EntitySchemaItem GetEntitySchemaByName(string schemaName)
		{
			return DoRequest(() => {
				return Channel.GetEntitySchemaByName(schemaName);
			});
		}

		#endregion

		#region Работа со схемами

		/// <summary>Возвращает схему по её коду.</summary>
		/// <param name="schemaManagerName">Наименование менеджера схем</param>
		/// <param name="packageUId">Идентификатор пакета</param>
		/// <returns>Коллекция элементов схемы, полученных из сервиса.</returns>
		public Collection<DataItem> GetSchemas(string schemaManagerName, Guid packageUId)
		{
			return DoRequest(() => {
				return Channel.GetSchemas(schemaManagerName, packageUId);
			});
		}

		#endregion

		#region Работа с отчетами

		public DataItem CreateReportSchema()
		{
			return DoRequest(() => {
				return Channel.CreateReportSchema();
			});
		}

		public void OpenReportSchema(Guid reportSchemaUId, out string reportBody)
		{
			// The out value is returned from the lambda, since a lambda cannot assign an out
			// parameter.
			string outvalreportBody = DoRequest(() => {
				string reportBodyVal;
				Channel.OpenReportSchema(reportSchemaUId, out reportBodyVal);
				return reportBodyVal;
			});
			reportBody = outvalreportBody;
		}

		public ReportFileUpload OpenReportSchemaStream(ReportFileUpload reportUId)
		{
			return DoRequest(() => {
				return Channel.OpenReportSchemaStream(reportUId);
			});
		}


		public ReportFileUpload SaveReportSchema(ReportFileUpload report)
		{
			return DoRequest(() => {
				return Channel.SaveReportSchema(report);
			});
		}

		#endregion

		public bool CompileCurrentSolution(out CompilerErrorCollection compilerErrors)
		{
			// Both results travel back through one anonymous object for the same reason.
			var result = DoRequest(() => {
				CompilerErrorCollectionProxy compilerErrorProxy;
				bool success = Channel.CompileCurrentSolution(out compilerErrorProxy);
				return new { ProcessSuccess = success, CompilerErrors = compilerErrorProxy };
			});
			compilerErrors = result.CompilerErrors;
			return result.ProcessSuccess;
		}

		/// <summary>
		/// Получает пакеты, видимые из рабочего пространства, к которому подключен процесс приложения.
		/// </summary>
		/// <returns>Словарь, содержащий в качестве ключей UId пакетов, а в качестве значений − их имена.</returns>
		public IDictionary<Guid, string> GetWorkspacePackages()
		{
			return DoRequest(() => {
				return Channel.GetWorkspacePackages();
			});
		}

		/// <summary>Проводит трекинг почтового сообщения.</summary>
		/// <param name="mailItem">Данные почтового сообщения.</param>
		/// <returns>Идентификатор созданного или обновлённого почтового сообщения.</returns>
		public Guid TrackMailItem(MailItemDataContract mailItem)
		{
			return DoRequest(() => {
				return Channel.TrackMailItem(mailItem);
			});
		}

		/// <summary>Проводит трекинг вложения почтового сообщения.</summary>
		/// <param name="file">Содержимое вложения.</param>
		public void TrackMailAttach(FileUpload file)
		{
			DoRequest(() => {
				Channel.TrackMailAttach(file);
			});
		}

		#region Работа с данными

		/// <summary>
		/// Данные об устанавливаемом пакете
		/// </summary>
		public PackageInfo GetPackageInfo()
		{
			return DoRequest(() => {
				return Channel.GetPackageInfo();
			});
		}

		/// <summary>
		/// Данные об устанавливаемом пакете
		/// </summary>
		public FileUpload GetPackage()
		{
			return DoRequest(() => {
				return Channel.GetPackage();
			});
		}

		/// <summary>Предоставляет метаданные объектов.</summary>
		/// <returns>Метаданные объектов.</returns>
		public MetaDescriptorTypes GetMetaTypes()
		{
			return DoRequest(() => {
				return Channel.GetMetaTypes();
			});
		}

		/// <summary>Получает ID контакта из рабочего пространства, к которому подключен процесс приложения.</summary>
		/// <returns>ID контакта из рабочего пространства, к которому подключен процесс приложения.</returns>
		public Guid GetAuthorizedUserContactId()
		{
			return DoRequest(() => {
				return Channel.GetAuthorizedUserContactId();
			});
		}

		/// <summary>Предоставляет URI системного модуля.</summary>
		public string GetSysModuleUri(string sysModuleName)
		{
			return DoRequest(() => {
				return Channel.GetSysModuleUri(sysModuleName);
			});
		}

		/// <summary>Предоставляет URI карточки системного модуля.</summary>
		public string GetRecordUri(Guid id, string sysModuleName)
		{
			return DoRequest(() => {
				return Channel.GetRecordUri(id, sysModuleName);
			});
		}

		/// <summary>Добавляет объекты базы данных.</summary>
		/// <param name="rows">Коллекция данных для добавления объектов базы данных.</param>
		/// <returns>Коллекция результатов, описывающих результаты операций с объектами базы данных.</returns>
		public List<OperationResult> AddEntities(IEnumerable<EntityItem> rows)
		{
			List<OperationResult> results = DoRequest(() => {
				return Channel.AddEntities(rows);
			});
			// Streams are sent after the batch because their records need the ids in the results.
			SetEntityStreamValues(rows, results);
			return results;
		}

		/// <summary>Обновляет объекты базы данных.</summary>
		/// <param name="rows">Коллекция данных для обновления объектов базы данных.</param>
		/// <returns>Коллекция результатов, описывающих результаты операций с объектами базы данных.</returns>
		public List<OperationResult> UpdateEntities(IEnumerable<EntityItem> rows)
		{
			List<OperationResult> results = DoRequest(() => {
				return Channel.UpdateEntities(rows);
			});
			SetEntityStreamValues(rows, results);
			return results;
		}

		/// <summary>Удаляет объекты базы данных.</summary>
		/// <param name="rows">Коллекция данных для удаления объектов базы данных.</param>
		/// <returns>Коллекция результатов, описывающих результаты операций с объектами базы данных.</returns>
		public List<OperationResult> DeleteEntities(IEnumerable<EntityItem> rows)
		{
			// Does not touch stream values, unlike add and update.
			return DoRequest(() => {
				return Channel.DeleteEntities(rows);
			});
		}

		/// <summary>Выполняет выборку данных.</summary>
		/// <param name="dataItem">Данные для выборки.</param>
		/// <returns>Коллекция данных объектов БД.</returns>
		public List<EntityItem> GetEntities(EntitySchemaItem dataItem)
		{
			return DoRequest(() => {
				return Channel.GetEntities(dataItem);
			});
		}

		/// <summary>Возвращает количество объектов бд, соответствующих указанной выборке.</summary>
		/// <param name="dataItem">Данные выборки.</param>
		/// <returns>Количество объектов бд, соответствующих указанной выборке.</returns>
		public int GetEntitiesCount(EntitySchemaItem dataItem)
		{
			return DoRequest(() => {
				return Channel.GetEntitiesCount(dataItem);
			});
		}

		/// <summary>Сохраняет потоковое значение объекта БД.</summary>
		/// <param name="entityValue">Данные о потоковом значении объекта БД.</param>
		public EntityStreamMessageResult SetEntityStreamValue(EntityStreamMessage entityValue)
		{
			return DoRequest(() => {
				return Channel.SetEntityStreamValue(entityValue);
			});
		}

		/// <summary>Получает потоковое значение объекта БД.</summary>
		public Stream GetEntityStreamValue(string entitySchemaName, Guid entityId, string columnName)
		{
			return DoRequest(() => {
				return Channel.GetEntityStreamValue(entitySchemaName, entityId, columnName);
			});
		}

		#endregion

	}
}
