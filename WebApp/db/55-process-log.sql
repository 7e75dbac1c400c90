-- The log of processes (Norlelia.Core.Process): ProcessEngine reads a process's log row by Id and the log rows of its
-- elements by their SysProcessId; the process designer's statistics count them by the element's SchemaElementUId
-- (ProcessSchemaManager.GetProcessStatisticInfo).

CREATE TABLE IF NOT EXISTS "SysProcessLog" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL
);

CREATE TABLE IF NOT EXISTS "SysProcessElementLog" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysProcessId" uuid NULL,
	"SchemaElementUId" uuid NULL
);
