-- PostgreSQL stands in for SQL Server on machines that have none: this script creates, as
-- functions returning the rows the code reads, the stored procedures the program calls.
-- It runs at start, after each context's tables are created.
SELECT 1;

-- Payment modification (issue 6): Sp_PaymentModification, which PaymentModRepository calls.

-- ActionType 1: the payment changes still in their approval that the role acts on (a validator
-- those waiting for their checkers, an authorizer those waiting for their authorizers, any other
-- role both). ActionType 2: the same for the one change "PaymentId".
create or replace function Sp_PaymentModification("ActionType" int, "RoleName" text, "UserId" text,
    "UserRankId" int, "ModuleId" int, "PaymentId" text default null)
returns table("PaymentId" text, "PaymentRefNo" text, "ExistingDetails" text, "ModifiedDetails" text,
    "ModifiedField" text, "Reason" text, "CreatedBy" text, "CreatedOn" timestamp,
    "NoOfCheckersRequired" int, "NoOfAuthorizersRequired" int, "StatusId" int)
language sql as $$
    select p."PaymentId", p."PaymentRefNo", p."ExistingDetails", p."ModifiedDetails", p."ModifiedField",
        p."Reason", p."CreatedBy", p."CreatedOn", p."NoOfCheckersRequired",
        p."NoOfAuthorizersRequired", p."StatusId"
    from "Payment" p
    where p."StatusId" in (1, 2)
        and (sp_paymentmodification."RoleName" <> 'validator' or p."StatusId" = 1)
        and (sp_paymentmodification."RoleName" <> 'authorizer' or p."StatusId" = 2)
        and (sp_paymentmodification."ActionType" <> 2 or p."PaymentId" = sp_paymentmodification."PaymentId")
    order by p."CreatedOn" desc
$$;

-- ActionType 3, sent with the change's id alone: its approval steps.
create or replace function Sp_PaymentModification("ActionType" int, "PaymentId" text)
returns table("PaymentApprovalId" text, "PaymentId" text, "Comment" text, "RoleName" text, "UserId" text,
    "ApprovalRankingId" int, "CreatedBy" text, "CreatedOn" timestamp, "ActedUponOn" timestamp)
language sql as $$
    select d."PaymentApprovalId", d."PaymentId", d."Comment", d."RoleName", d."UserId",
        d."ApprovalRankingId", d."CreatedBy", d."CreatedOn", d."ActedUponOn"
    from "PaymentApprovalDetail" d
    where d."PaymentId" = sp_paymentmodification."PaymentId"
$$;
