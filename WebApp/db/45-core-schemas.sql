-- Tables of the schema resources: the localizable values (strings and images) of the schemas, per culture and
-- package, which SchemaResourceManager reads and the translation and resource writers write.
-- The entity base columns (Id, CreatedOn, CreatedById, ModifiedOn, ModifiedById) are on every table.

CREATE TABLE IF NOT EXISTS "SysLocalizableValue" (
	"Id" uuid PRIMARY KEY,
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysSchemaId" uuid NOT NULL,
	"SysPackageId" uuid NOT NULL,
	"SysCultureId" uuid NOT NULL,
	"Key" varchar(250) NOT NULL DEFAULT '',
	"Value" text NULL,
	"ImageData" bytea NULL,
	"ResourceType" integer NOT NULL DEFAULT 0,
	"IsChanged" boolean NOT NULL DEFAULT false
);

-- The resource reader orders the values by the level of their package in the hierarchy of the package that
-- the value's package is the base of.
ALTER TABLE "SysPackageHierarchy" ADD COLUMN IF NOT EXISTS "BaseSysPackageId" uuid NULL;

-- The compiled workspace assembly that InitializeWorkspace loads (DBWorkspaceAssemblyLoader).
ALTER TABLE "SysWorkspace" ADD COLUMN IF NOT EXISTS "AssemblyData" bytea NULL;

-- A second active culture for the translations (de-DE): the application reads its cultures when it starts.
INSERT INTO "SysCulture" ("Id", "Name", "Active") VALUES
	('3f1a5c2e-7d4b-4e0a-9b61-2c8f0d5e7a13', 'de-DE', true)
ON CONFLICT ("Id") DO NOTHING;
