-- Tables of the Nui services (006): images that ImageAPIHandler saves through Norlelia.Core.ImageAPI.ImageAPI.
CREATE TABLE IF NOT EXISTS "SysImage" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL DEFAULT now(), "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL DEFAULT now(),
	"ModifiedById" uuid NULL,
	"Name" varchar(500) NULL,
	"MimeType" varchar(250) NULL,
	"Data" bytea NULL
);

-- User properties of schema manager items (Norlelia.Core.SysUserPropertyHelper, ManagerService).
CREATE TABLE IF NOT EXISTS "SysSchemaUserProperty" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL DEFAULT now(), "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL DEFAULT now(),
	"ModifiedById" uuid NULL,
	"SysSchemaId" uuid NOT NULL REFERENCES "SysSchema" ("Id") ON DELETE CASCADE,
	"Name" varchar(250) NOT NULL DEFAULT '',
	"Value" text NULL
);
