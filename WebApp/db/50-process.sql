-- Tables of the process engine (Norlelia.Core.Process): the intermediate events a running process waits at.
-- A process waiting for a signal has a row here; throwing the signal completes the element of that row.

CREATE TABLE IF NOT EXISTS "SysProcessIntermediateEvent" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysProcessElementId" uuid NOT NULL,
	"Message" varchar(250) NOT NULL DEFAULT ''
);
