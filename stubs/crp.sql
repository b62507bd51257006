-- Stand-in for the SQL Server database the page reads, on MariaDB: the table, stp_GetCRPTemplateMapping and the page's login. No rows.
CREATE DATABASE IF NOT EXISTS crp;
USE crp;
CREATE TABLE IF NOT EXISTS CRPTemplateMapping (OperationCode VARCHAR(20), GroupCode VARCHAR(20), UserId VARCHAR(50), TemplateId INT, TemplateType VARCHAR(20), ExchangeCode VARCHAR(20));
CREATE OR REPLACE PROCEDURE stp_GetCRPTemplateMapping() SELECT OperationCode, GroupCode, UserId, TemplateId, TemplateType, ExchangeCode FROM CRPTemplateMapping;
CREATE USER IF NOT EXISTS 'crp'@'127.0.0.1' IDENTIFIED BY 'crp-pass';
GRANT SELECT, EXECUTE ON crp.* TO 'crp'@'127.0.0.1';
