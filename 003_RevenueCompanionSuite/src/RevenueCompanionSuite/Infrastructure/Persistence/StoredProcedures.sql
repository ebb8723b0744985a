-- PostgreSQL stands in for SQL Server on machines that have none: this script creates, as
-- functions returning the rows the code reads, the stored procedures the program calls.
-- It runs at start, after each context's tables are created.
SELECT 1;

-- TCC modification (issue 7): Sp_TCCModification, which TCCModRepository calls.

-- ActionType 1: the certificate changes still in their approval that the role acts on (a
-- validator those waiting for their checkers, an authorizer those waiting for their authorizers,
-- any other role both). ActionType 2: the same for the one change "TCCId".
create or replace function Sp_TCCModification("ActionType" int, "RoleName" text, "UserId" text,
    "UserRankId" int, "ModuleId" int, "TCCId" text default null)
returns table("TCCId" text, "TCCNo" text, "ExistingDetails" text, "ModifiedDetails" text,
    "ModifiedField" text, "Reason" text, "CreatedBy" text, "CreatedOn" timestamp,
    "NoOfCheckersRequired" int, "NoOfAuthorizersRequired" int, "StatusId" int)
language sql as $$
    select t."TCCId", t."TCCNo", t."ExistingDetails", t."ModifiedDetails", t."ModifiedField",
        t."Reason", t."CreatedBy", t."CreatedOn", t."NoOfCheckersRequired",
        t."NoOfAuthorizersRequired", t."StatusId"
    from "TCC" t
    where t."StatusId" in (1, 2)
        and (sp_tccmodification."RoleName" <> 'validator' or t."StatusId" = 1)
        and (sp_tccmodification."RoleName" <> 'authorizer' or t."StatusId" = 2)
        and (sp_tccmodification."ActionType" <> 2 or t."TCCId" = sp_tccmodification."TCCId")
    order by t."CreatedOn" desc
$$;

-- ActionType 3, sent with the change's id alone: its approval steps.
create or replace function Sp_TCCModification("ActionType" int, "TCCId" text)
returns table("TCCApprovalId" text, "TCCId" text, "Comment" text, "RoleName" text, "UserId" text,
    "ApprovalRankingId" int, "CreatedBy" text, "CreatedOn" timestamp, "ActedUponOn" timestamp)
language sql as $$
    select d."TCCApprovalId", d."TCCId", d."Comment", d."RoleName", d."UserId",
        d."ApprovalRankingId", d."CreatedBy", d."CreatedOn", d."ActedUponOn"
    from "TCCApprovalDetail" d
    where d."TCCId" = sp_tccmodification."TCCId"
$$;
