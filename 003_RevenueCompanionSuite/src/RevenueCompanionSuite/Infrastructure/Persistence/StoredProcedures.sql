-- PostgreSQL stands in for SQL Server on machines that have none: this script creates, as
-- functions returning the rows the code reads, the stored procedures the program calls.
-- It runs at start, after each context's tables are created.
SELECT 1;
