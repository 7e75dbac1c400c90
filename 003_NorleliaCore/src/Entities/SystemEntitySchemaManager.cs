/*
 * Registers a fixed catalogue of core entity schemas and builds each schema object by reflection
 * when it is first requested. InitializeItems, an override of the base manager's hook, records
 * every schema through AddCoreSchema as a UId, a name, an optional parent UId and optional
 * referenced UIds. When an instance is needed, InitializeInstance passes the item and its assembly
 * to InitializeSchema. That method creates the type named by the item's TypeName, giving this
 * manager to its constructor, then attaches the shared resources, localizable values, primary info
 * and the item itself. InitializeSafeSchema does the same work but returns null when the type
 * cannot be found, and the rights and events hooks are left empty.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Globalization;
	using System.Reflection;
	using System.Security.Principal;
	using Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Process;

	/// <exclude/>
	public class SystemEntitySchemaManager : EntitySchemaManager
	{

		#region Constructors: Public

		/// <summary>
		/// Sets the inherited Namespace property once at construction, so every instance of this
		/// manager starts with the same namespace string and nothing here changes it later.
		/// </summary>
		public SystemEntitySchemaManager() {
			Namespace = "Norlelia.Core.Configuration";
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Пытается создать экземпляр объекта схемы для указанного элемента менеджера.
		/// </summary>
		/// <returns>Возвращает экземпляр объекта схемы менеджера.</returns>
		protected override EntitySchema InitializeInstance(ISchemaManagerItem<EntitySchema> item) {
			// The built schema is stored on the item before it is returned, so the item keeps the
			// instance it got. InitializeSchema either returns an EntitySchema or throws, so the
			// "as" cast only turns a wrong type into null and does not swallow a missing-type
			// failure.
			item.Instance = InitializeSchema(item, item.Assembly) as EntitySchema;
			return item.Instance;
		}

		/// <summary>
		/// Производит инициализацию элементов менеджера.
		/// </summary>
		/// <returns>Возвращает значение типа <see cref="Boolean"/>, указывающее, успешно ли прошло выполнение метода.</returns>
		protected override bool InitializeItems() {
			// Each call registers one core schema as its UId, name, parent UId and, where given,
			// the UIds of schemas it references. The UIds are the schemas' fixed identities, so
			// changing one makes it a different schema. Guid parsing ignores letter case and
			// optional braces, so "{1BAB9DCF-...}", "{1bab9dcf-...}" and "1BAB9DCF-..." below all
			// name the same schema. The list does not put parents first: SysSettingsFolder names
			// SysBaseFolder's UId as its parent, yet SysBaseFolder is registered later on. A parent or
			// reference therefore does not have to be registered before the schema that uses it.
			AddCoreSchema(new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), "SysBaseEntity");
			// From here on the third argument is the parent UId. SysBaseLookup names
			// SysBaseEntity, registered just above, as its parent, and many later schemas in turn
			// name SysBaseLookup as theirs.
			AddCoreSchema(new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"), "SysBaseLookup", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{AA3CC352-3095-43C9-ACE8-6301F50A0A80}"), "SysLookup", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{25D7C1AB-1DE0-4501-B402-02E0E5A72D6E}"), "Account", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"));
			// The fourth argument is an array of referenced UIds. Contact lists only Account's
			// UId, which was registered one call earlier, so its references reach one schema.
			AddCoreSchema(new Guid("{16BE3651-8FE2-4159-8DD0-A803D4683DD3}"), "Contact", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"), new Guid[]{new Guid("{25D7C1AB-1DE0-4501-B402-02E0E5A72D6E}")});
			AddCoreSchema(new Guid("{FFC193E1-04BC-472B-BDC0-3333D1DF84E4}"), "SysCulture", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"));
			// SysLanguage's parent UId is not one of the UIds registered by the other calls in
			// this method. Changing it changes which schema SysLanguage inherits from.
			AddCoreSchema(new Guid("{2F96CB61-7E14-41E5-980A-BCB856EDAB51}"), "SysLanguage", new Guid("{2681062B-DF59-4E52-89ED-F9B7DC909AB2}"));
			// SysAdminUnit's reference list includes its own UId next to those of Contact,
			// SysCulture and SysLanguage. A schema may therefore reference itself, and the list
			// needs no ordering of its own.
			AddCoreSchema(new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}"), "SysAdminUnit", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"), new Guid[]{new Guid("{16BE3651-8FE2-4159-8DD0-A803D4683DD3}"), new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}"), new Guid("{FFC193E1-04BC-472B-BDC0-3333D1DF84E4}"), new Guid("{2F96CB61-7E14-41E5-980A-BCB856EDAB51}")});
			AddCoreSchema(new Guid("{7273D66E-49EA-43E9-92EA-20F3D542407C}"), "SysAdminUnitGrantedRight", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{86EF57FE-A218-4b7b-A86A-116A8826C9B0}"), "SysUserInfo", new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}"));
			AddCoreSchema(new Guid("{4B27F502-C296-47CF-AF5D-3197D54E0D2A}"), "SysUserInRole", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{5A5B2295-3243-4658-AD19-9B9497605B4B}"), "SysEntitySchemaColumnRight", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{0257EB96-DE04-438b-8AA2-7C1E3E4C7008}"), "SysEntitySchemaRecordDefRight", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			// These two registrations take their UIds, names and parent from Constants fields
			// rather than Guid literals. Their values live in those fields, so editing this method
			// does not change these two schemas.
			AddCoreSchema(Constants.SysEntitySchemaOperationRightSchemaUId, Constants.SysEntitySchemaOperationRightSchemaName, Constants.SysBaseEntitySchemaUId, new Guid[]{Constants.SysAdminUnitSchemaUId});
			AddCoreSchema(Constants.SysExtServiceOperationRightSchemaUId, Constants.SysExtServiceOperationRightSchemaName, Constants.SysBaseEntitySchemaUId, new Guid[]{Constants.SysAdminUnitSchemaUId});
			// SysEntitySchemaReference references SysSchema's UId, even though SysSchema is only
			// registered further down the list.
			AddCoreSchema(new Guid("{D1CE48DA-3209-4661-B1D0-59361C1C6179}"), "SysEntitySchemaReference", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}")});
			AddCoreSchema(new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}"), "SysCodeLookup", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"));
			// SysHierarchicalLookup references its own UId, the same self-reference pattern as
			// SysAdminUnit. SysBaseFolder later uses it as a parent, so a change here carries over
			// to the folder schemas built on it.
			AddCoreSchema(new Guid("{3554AEAC-8CFE-4bd3-B349-019B58126D48}"), "SysHierarchicalLookup", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"), new Guid[]{new Guid("{3554AEAC-8CFE-4bd3-B349-019B58126D48}")});
			// SysSettings references SysSettingsFolder, which is registered three calls later, and
			// has SysCodeLookup rather than the base entity as its parent.
			AddCoreSchema(new Guid("{27AEADD6-D508-4572-8061-5B55B667C902}"), "SysSettings", new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}"), new Guid[]{new Guid("{81996156-45E6-40DE-931E-6DDC6F75CD7E}")});
			AddCoreSchema(new Guid("{951B2BBB-0BA3-4049-9A29-B5D4C0B6D50F}"), "SysSettingsValue", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{27AEADD6-D508-4572-8061-5B55B667C902}"), new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{CB9C80D1-1CD0-4F7A-989C-7E299D57244D}"), "SysSettingsReferenceSchema", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{27AEADD6-D508-4572-8061-5B55B667C902}"), new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}")});
			// The parent here is written in lower case and matches SysBaseFolder's UId, registered
			// well below. This is the case the comment above InitializeItems describes.
			AddCoreSchema(new Guid("{81996156-45E6-40DE-931E-6DDC6F75CD7E}"), "SysSettingsFolder", new Guid("{d602bf96-d029-4b07-9755-63c8f5cb5ed5}"));
			AddCoreSchema(new Guid("{A01A7B12-D451-4492-A655-82C13EBA6826}"), "SysSettingsGrantor", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{27AEADD6-D508-4572-8061-5B55B667C902}"), new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			// SysEmpty and the following SysOneRecord use the two-argument overload, so they are
			// registered with no parent and no references.
			AddCoreSchema(new Guid("{22703FC3-94E5-4bea-A7E2-6EFAA337FEBD}"), "SysEmpty");
			AddCoreSchema(new Guid("{7B4EAEAA-79E5-48CE-8B63-912330ACC3DA}"), "SysOneRecord");
			// SysAdminOperation references SysAdminOperationFolder, which is registered later and
			// whose own parent is SysBaseFolder.
			AddCoreSchema(new Guid("{C8FD2FD0-1F44-48C7-84E4-045250B9A638}"), "SysAdminOperation", new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}"), new Guid[]{new Guid("{A3421CCC-16AB-4EF5-A941-A868BBA1AEFD}")});
			AddCoreSchema(new Guid("{F990AC27-1B3C-4090-BEA2-694E259C8C2C}"), "SysEntitySchemaRecRightSource", new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}"));
			AddCoreSchema(new Guid("{3987BDC6-38BB-4B41-BCF7-90BB3995117A}"), "SysAdminOperationGrantee", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{C8FD2FD0-1F44-48C7-84E4-045250B9A638}"), new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{BBA64AD2-FF65-46F4-911D-4068AA0AF48A}"), "SysLicPackage", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"));
			AddCoreSchema(new Guid("{304B4026-1343-4F34-B937-F65DA9E50BFC}"), "SysLic", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"), new Guid[]{new Guid("{BBA64AD2-FF65-46F4-911D-4068AA0AF48A}"), new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{75AC6CA6-1EE2-434F-BE99-524B8DABC99F}"), "SysLicUser", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{BBA64AD2-FF65-46F4-911D-4068AA0AF48A}"), new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{A3251D81-1788-4245-88F1-23AE03E4057B}"), "SysProfileData", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}"), new Guid("{FFC193E1-04BC-472B-BDC0-3333D1DF84E4}")});
			// SysSchema's parent is SysBasePackageElement, which is registered near the end of the
			// list. SysSchema is also one of the most referenced UIds in this method.
			AddCoreSchema(new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}"), "SysSchema", new Guid("{BF346BE1-475D-4330-84FD-BEA156AC7783}"), new Guid[]{new Guid("{8CEF2FD7-D9FB-4713-A17C-BBEC156CA6D2}")});
			AddCoreSchema(new Guid("{477e2c73-d48b-4a5d-9a46-d1ee851f1bde}"), "SysSchemaProperty", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}")});
			AddCoreSchema(new Guid("{E527F0BA-2048-4f2d-A99D-C50D87B280C9}"), "SysSchemaSource", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}")});
			// The parent here is SysBaseEntity's UId in lower case, so it names the same parent as
			// the upper-case literals used elsewhere.
			AddCoreSchema(new Guid("{4fe60977-c711-48b2-8499-1cebbecf7868}"), "VwSysSchemaInWorkspace", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"));
			// VwSysEntitySchemaInWorkspace inherits from VwSysSchemaInWorkspace, registered on the
			// line above, rather than from the base entity, so a change to that parent reaches
			// this schema too.
			AddCoreSchema(new Guid("{2e155463-3ff1-4ccf-8584-4ec8d7233111}"), "VwSysEntitySchemaInWorkspace", new Guid("{4fe60977-c711-48b2-8499-1cebbecf7868}"));
			AddCoreSchema(new Guid("{c27393c6-3bb9-47aa-a492-30d76109031f}"), "SysProcessDisabled", new Guid("{11ab4bcb-9b23-4b6d-9c86-520fae925d75}"), new Guid[]{new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}")});
			AddCoreSchema(new Guid("{5fd810dc-7c01-4a05-9846-5e852e2b9e1a}"), "SysSchemaFavorite", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{c21771d2-01fa-4646-96b0-e4b69e582b44}"), "SysCodeImageLookup", new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}"));
			AddCoreSchema(new Guid("{d602bf96-d029-4b07-9755-63c8f5cb5ed5}"), "SysBaseFolder", new Guid("{3554AEAC-8CFE-4bd3-B349-019B58126D48}"));
			// The parent literal is the upper-case form of SysBaseFolder's UId, while
			// SysBaseFolder itself was registered above with the lower-case form. Both parse to
			// the same Guid.
			AddCoreSchema(new Guid("{A3421CCC-16AB-4EF5-A941-A868BBA1AEFD}"), "SysAdminOperationFolder", new Guid("{D602BF96-D029-4B07-9755-63C8F5CB5ED5}"), new Guid[]{new Guid("{3554AEAC-8CFE-4bd3-B349-019B58126D48}")});
			AddCoreSchema(new Guid("{43e6cdb7-e6fd-4218-bd45-278a1ce03339}"), "SysUserSession", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{dc1e2217-9af0-4216-935b-ace805adc929}"), "SysProcessStatus", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"));
			// SysProcessData passes four referenced UIds, and none of them appears as a registered
			// schema UId in this method. They are passed as they stand.
			AddCoreSchema(new Guid("{35db7a28-0df7-4ec9-9019-02ab1b2d9954}"), "SysProcessData", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{bdaec6dd-fa17-4438-96af-474e692b7774}"), new Guid("{58f8e150-be6a-4fd1-97d5-57b7ae27b4b9}"), new Guid("{1f72ebb7-3d38-4c1b-8c06-988c1343d9c7}"), new Guid("{67aea5ed-2170-41fd-8328-ffc91f8b6d07}")});
			AddCoreSchema(new Guid("{ac2d8e0f-a926-4f76-a1fa-604d5eaaa1d2}"), "SysProcessLog", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{7be578a4-bc9a-4e7e-9d00-087de2a606bd}"), new Guid("{e35e831f-8146-4d34-94ea-32dce69db91b}"), new Guid("{1f85a957-c2b6-4aa1-afff-575ad9bd443e}"), new Guid("{be00ec0f-14af-4063-ab36-ac4953e639a9}"), new Guid("{f4364fd0-8a42-425f-9771-9be6c83d8394}")});
			AddCoreSchema(new Guid("{a195aa99-8c5b-47e0-a9a6-9bac0ddd5bd0}"), "SysProcessElementData", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{939fbb3e-2b0d-45d8-b980-a4e75813d6c8}"), new Guid("{c4495418-3856-4b45-9bff-193c21560c41}")});
			AddCoreSchema(new Guid("{ff6c1cb5-16bf-4f8c-adc8-64c0b7762151}"), "SysProcessElementLog", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{f7d0bbeb-f7cf-4e9b-b1e8-b3e1e85b02f4}"), new Guid("{20ef8f7f-d262-41db-94ae-e4151f20f3e3}"), new Guid("{c9bb53e6-4500-4979-ab28-3832d348081e}")});
			AddCoreSchema(new Guid("{0b8d365b-7348-4ef1-97d7-c5dbd6c86141}"), "SysProcessIntermediateEvent", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{6f903fc3-cfd6-46a3-8e62-8aff4e508b90}")});
			AddCoreSchema(new Guid("{6522ab5b-d5b7-4f10-9f18-6ad2af4bd0aa}"), "SysEntityCommonPrcEl", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{cb22eea3-9ed4-43a6-abb3-f1412bc66db4}")});
			AddCoreSchema(new Guid("{ad89be25-db7b-4d61-a4d4-672d29a9be7b}"), "SysEntityChangeType", new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}"));
			AddCoreSchema(new Guid("{242f3dc6-e518-471f-a378-bdcc0dd39f05}"), "SysEntityPrcStartEvent", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"));
			AddCoreSchema(new Guid("{40bba32d-291c-41a1-8445-64f60f26b2d4}"), "SysSubProcessInProcess", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"));
			AddCoreSchema(new Guid("{1aa43bbf-3a27-4c04-a7a3-ec66532e5e77}"), "SysStartTimerInProcess", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"));
			AddCoreSchema(new Guid("{e9e75b38-e75f-47a8-bf37-adc220014fb6}"), "SysStartTimerType", new Guid("{28699730-9cf0-4702-87a9-c64d612e4b14}"));
			AddCoreSchema(new Guid("{3F07DEE2-B2D5-4A28-9A59-1EF7D6FA85AB}"), "SysSSPEntitySchemaAccessList", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{85ED8ED0-F906-49DB-ABAC-2310DD47DA67}"), "SysSSPCustomerSchema", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{7f9653ec-2e91-4aaa-a065-7b1d46edd292}"), "SysWorkspace", new Guid("{11ab4bcb-9b23-4b6d-9c86-520fae925d75}"));
			// SysPackage references SysWorkspace, registered on the line above, and SysRepository,
			// registered on the line below. This shows again that references may point either way
			// in the list.
			AddCoreSchema(new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}"), "SysPackage", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{7f9653ec-2e91-4aaa-a065-7b1d46edd292}"), new Guid("{7b8d899e-40bf-4430-9665-908f653acf41}")});
			AddCoreSchema(new Guid("{7b8d899e-40bf-4430-9665-908f653acf41}"), "SysRepository", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"));
			AddCoreSchema(new Guid("{FDC5E370-B9BF-4A5B-9BEF-68A57F56B711}"), "SysRepositoryUser", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{7B8D899E-40BF-4430-9665-908F653ACF41}"), new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("{16e4e4cb-df27-4968-b6aa-53fb05a4930e}"), "SysPackageDependency", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}")});
			AddCoreSchema(new Guid("{94a33a89-ae60-401d-80f6-3aa52e923adc}"), "SysPackageModule", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{7f9653ec-2e91-4aaa-a065-7b1d46edd292}")});
			AddCoreSchema(new Guid("{909DA302-DE10-490E-8715-5B0F973F043D}"), "SysSyncMetaData", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{73648c2b-1ef9-4e28-b2db-a4d5b6a5d69a}"), "VwSysPackageDependencies", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"), new Guid[]{new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}")});
			// This UId is written without braces, while the later references to it use braces and
			// lower case. All of these forms parse to the same Guid.
			AddCoreSchema(new Guid("4cec7385-4a1c-47df-89f4-97cde394e167"), "SysPackageSchemaData", new Guid("{BF346BE1-475D-4330-84FD-BEA156AC7783}"), new Guid[]{new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}"), new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}")});
			AddCoreSchema(new Guid("{f40856c3-7dc4-4976-b674-e7f186b14b00}"), "SysPackageSchemaDataColumn", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{4cec7385-4a1c-47df-89f4-97cde394e167}")});
			AddCoreSchema(new Guid("5844a220-f33e-4758-bbce-0c66444ca76d"), "SysPackageDataLcz", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{4cec7385-4a1c-47df-89f4-97cde394e167}"), new Guid("{ffc193e1-04bc-472b-bdc0-3333d1df84e4}")});
			AddCoreSchema(new Guid("{a594c3c0-91bd-400f-a209-6d38cf0d7548}"), "VwSysSchemaInPackage", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"));
			AddCoreSchema(new Guid("{3b22f861-0501-4221-b705-3daedc216df1}"), "VwSysSqlScriptInPackage", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			// The UIds in this and several later calls are written without braces. They parse the
			// same way as the braced forms.
			AddCoreSchema(new Guid("58E1EA45-0642-4E35-B0CC-5C00627529D7"), "VwSysSchemaDataInPackage", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{48f06023-1771-45a8-9963-ba4cbb5fb5c4}"), "SysProcessUserTask", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}")});
			AddCoreSchema(new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}"), "SysBasePackageDescriptor", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}")});
			AddCoreSchema(new Guid("{5ace0879-2978-4c92-9589-3feccd2ec9f8}"), "SysPackageReferenceAssembly", new Guid("{BF346BE1-475D-4330-84FD-BEA156AC7783}"));
			AddCoreSchema(new Guid("{d06ec721-ade7-4d80-b187-059f61168f9d}"), "SysPackageSqlScript", new Guid("{BF346BE1-475D-4330-84FD-BEA156AC7783}"));
			AddCoreSchema(new Guid("{59b473c1-b952-4f6c-b6e3-285cedf4f31c}"), "SysSqlScriptDependency", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{d06ec721-ade7-4d80-b187-059f61168f9d}")});
			// SysBasePackageElement is the parent of SysSchema, SysPackageSchemaData,
			// SysPackageReferenceAssembly and SysPackageSqlScript, all registered above it. Its
			// own parent, SysBasePackageDescriptor, references SysPackage.
			AddCoreSchema(new Guid("{BF346BE1-475D-4330-84FD-BEA156AC7783}"), "SysBasePackageElement", new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}"));
			AddCoreSchema(new Guid("{54BE68F8-96C2-4418-B83B-286C226C0AC4}"), "SysAdminUnitInRole", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{f1216816-1e84-4057-8803-1710de78c14c}"), "VwSSPSysAdminUnit", new Guid("{DD293514-679A-43a5-B682-34F087AF1178}"));
			AddCoreSchema(new Guid("{a7982d2c-1ee2-43ce-a6e1-43d6c67c5a51}"), "VwSysSSPEntitySchemaAccessList", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{93986bfe-2dbd-46bc-9bf9-d03dfefbf3b8}"), "SysImage", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{c96e4557-0519-475b-91f1-87157612a911}"), "SysLastUserPassword", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("7a8084be-bb98-48f0-b227-bae6050a1a40"), "SysOperationType", new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}"));
			AddCoreSchema(new Guid("{D13590DC-314E-4EDC-A2C2-7DB0E82E672E}"), "SysOperationResult", new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}"));
			AddCoreSchema(new Guid("{1685a98f-d6cc-4c1b-bcdc-c38145963ae6}"), "SysOperationAudit", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{7a8084be-bb98-48f0-b227-bae6050a1a40}"), new Guid("{D13590DC-314E-4EDC-A2C2-7DB0E82E672E}"), new Guid("{16BE3651-8FE2-4159-8DD0-A803D4683DD3}")});
			AddCoreSchema(new Guid("{ad2cf340-cf67-4694-b1ab-a07d163420a7}"), "SysOperationAuditArch", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{7a8084be-bb98-48f0-b227-bae6050a1a40}"), new Guid("{D13590DC-314E-4EDC-A2C2-7DB0E82E672E}"), new Guid("{16BE3651-8FE2-4159-8DD0-A803D4683DD3}")});
			AddCoreSchema(new Guid("{EDAAA2DB-E52F-47BD-8C6D-6ACB5D2D85CF}"), "SysRegistrationData", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}")});
			AddCoreSchema(new Guid("42f9648a-f518-42e8-a680-3ace45689359"), "SysPackageHierarchy", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}")});
			AddCoreSchema(new Guid("44bfe0c6-8ca0-4bf6-a328-f6bcd2245fe9"), "SysClientUnitSchemaSource", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}")});
			// The UId comes from a static field on SysPersistentStoreSchema, while the name and
			// parent are given as literals here.
			AddCoreSchema(SysPersistentStoreSchema.SysPersistentStoreSchemaUId, "SysPersistentStore", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			// The parent is the same static UId used in the previous call, so
			// SysPrcPersistentStore inherits from SysPersistentStore. Both values come from those
			// schema classes and not from this method.
			AddCoreSchema(SysPrcPersistentStoreSchema.SysPrcPersistentStoreSchemaUId, "SysPrcPersistentStore", SysPersistentStoreSchema.SysPersistentStoreSchemaUId);
			AddCoreSchema(new Guid("{CE4FA92E-0E75-414F-B1E6-80D5ACF3FA56}"), "DisplayDateFormat", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"));
			AddCoreSchema(new Guid("{f20585be-79d4-4608-9c61-b5b8c4b703e2}"), "SysLocalizableValue", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}"), new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}"), new Guid("{FFC193E1-04BC-472B-BDC0-3333D1DF84E4}")});
			AddCoreSchema(new Guid("{b33f0732-9f59-4542-a647-57391279d18f}"), "SysPackageResourceChecksum", new Guid("{1bab9dcf-17d5-49f8-9536-8e0064f1dce0}"), new Guid[]{new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}"), new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}"), new Guid("{ffc193e1-04bc-472b-bdc0-3333d1df84e4}")});
			// Every Guid in this call, including the base-entity parent, is written without
			// braces. The parsed values are still the same schemas named elsewhere with braces.
			AddCoreSchema(new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"), "SysClientUnitSchemaDependency", new Guid("1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0"), new Guid[]{new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15")});
			AddCoreSchema(new Guid("ac07cfdd-6e32-4bc5-bd87-70cb57d5b85c"), "SysSchemaContent", new Guid("1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0"), new Guid[]{new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15")});
			AddCoreSchema(new Guid("3A26CD68-96F8-4CA1-A2C7-6C612461F742"), "SysSchemaUserProperty", new Guid("1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0"), new Guid[]{new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15")});
			AddCoreSchema(new Guid("{91D3EEB0-086C-4143-B671-DD2B77634D39}"), "SysInstalledApp", new Guid("{2681062B-DF59-4E52-89ED-F9B7DC909AB2}"));
			AddCoreSchema(new Guid("{C5DA825E-81B7-44CF-B07E-A7D73474B98C}"), "SysPackageInInstalledApp", new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"), new Guid[]{new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}"), new Guid("{91D3EEB0-086C-4143-B671-DD2B77634D39}")});
			// SysInstalledPackageData uses SysPackage as its parent instead of a base schema, so
			// it inherits whatever SysPackage defines.
			AddCoreSchema(new Guid("{54E2C1B3-AFDB-4B44-B8ED-0D829FB4D8CF}"), "SysInstalledPackageData", new Guid("{CA400A85-EC48-4B42-8E50-271929D27871}"), new Guid[]{new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}")});
			// The method has no failure path of its own and returns true once every AddCoreSchema
			// call has run.
			return true;
		}

		/// <summary>
		/// Производит инициализацию прав элементов менеджера схем сущностей.
		/// </summary>
		protected override void InitializeEntitySchemaRights() {
		}

		/// <summary>
		/// Производит инициализацию событий схем сущностей.
		/// </summary>
		protected override void InitializeEvents() {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Осуществляет инициализацию указанного элемента менеджера.
		/// </summary>
		/// <param name="schemaManagerItem">Инициализируемый элемент менеджера.</param>
		/// <param name="assembly">Объект сборки, из которой осуществляется инициализация элемента менеджера.</param>
		/// <returns>Возвращает объект схемы элемента менеджера.</returns>
		public override IManagerItemInstance InitializeSchema(ISchemaManagerItem schemaManagerItem, Assembly assembly) {
			// TypeName is used both to create the object and to derive the resource key below.
			string typeName = schemaManagerItem.TypeName;
			// The type is looked up with ignoreCase set to true. The manager is passed as the only
			// constructor argument, so each core schema type needs a constructor that takes this
			// manager. Assembly.CreateInstance returns null when no type with this name is found,
			// and the check below handles that case.
			var schema = (EntitySchema)assembly.CreateInstance(typeName, true, BindingFlags.CreateInstance, null,
				new object[] { this }, CultureInfo.InvariantCulture, null);
			if (schema == null) {
				// Unlike InitializeSafeSchema, a name that cannot be found is raised as
				// NullOrEmptyException carrying the type name, so InitializeInstance never stores
				// a null instance through this path.
				throw new NullOrEmptyException(new LocalizableString("Norlelia.Core", "SchemaManager.Exception.SchemaInstanceIsNull"), typeName);
			}
			// Every schema built here uses the shared "Norlelia.Core" resource manager, whatever
			// assembly it came from. It is assigned before the localizable values and primary info
			// are initialized, so keep these steps in this order.
			schema.ResourceManager = GeneralResourceStorage.GetManager("Norlelia.Core");
			// The schema is flagged as core here, so every schema built by this manager carries
			// that flag.
			schema.IsCoreSchema = true;
			// The resource key is the part of the type name after the last dot. For example
			// "Ns.Sub.Foo" gives index 6 and key "Foo". With no dot, LastIndexOf returns -1 and
			// Substring(0) keeps the whole name.
			var index = typeName.LastIndexOf('.');
			var resourceKey = typeName.Substring(index + 1);
			// Localizable values are read under the "Norlelia.Core" resource group using the short
			// key, so two types with the same final segment in different namespaces would read the
			// same resources.
			schema.InitializeLocalizableValues("Norlelia.Core", resourceKey);
			schema.InitializePrimaryInfo();
			// The back-link to the manager item is set last, after the schema has finished its own
			// initialization.
			schema.ManagerItem = schemaManagerItem;
			return schema;
		}

		/// <summary>
		/// Builds a schema in the same steps as InitializeSchema but does not throw when the
		/// assembly has no type with the item's TypeName. Callers get null in that case and must
		/// check for it. Exceptions from the schema's constructor or from the later initialization
		/// steps still propagate.
		/// </summary>
		public override IManagerItemInstance InitializeSafeSchema(ISchemaManagerItem schemaManagerItem, Assembly assembly) {
			string typeName = schemaManagerItem.TypeName;
			var schema = (EntitySchema)assembly.CreateInstance(typeName, true, BindingFlags.CreateInstance, null,
				new object[] { this }, CultureInfo.InvariantCulture, null);
			if (schema == null) {
				// Nothing is initialized and no item link is set here, so a null result leaves the
				// item untouched.
				return null;
			}
			// From here the steps, and their order, match InitializeSchema: the shared resource
			// manager, the core flag, the short resource key, localizable values, primary info,
			// and finally the item link.
			schema.ResourceManager = GeneralResourceStorage.GetManager("Norlelia.Core");
			schema.IsCoreSchema = true;
			var index = typeName.LastIndexOf('.');
			var resourceKey = typeName.Substring(index + 1);
			schema.InitializeLocalizableValues("Norlelia.Core", resourceKey);
			schema.InitializePrimaryInfo();
			schema.ManagerItem = schemaManagerItem;
			return schema;
		}

		#endregion
	}
}
