-- Tables of the schema managers (Norlelia.Core.SchemaManager<T>) not made by the other files: the dependencies of
-- the client unit schemas (written by the schema content provider when a client unit schema is saved).
-- The schemas themselves (SysSchema, SysSchemaContent, SysSchemaProperty) are in 40-packages.sql.

CREATE TABLE IF NOT EXISTS "SysClientUnitSchemaDependency" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysSchemaId" uuid NOT NULL,
	"UId" uuid NOT NULL,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"CreatedInSchemaUId" uuid NULL,
	"ModifiedInSchemaUId" uuid NULL,
	"SchemaUId" uuid NULL,
	"ManagerName" varchar(250) NOT NULL DEFAULT ''
);
