-- The tables of a clinic database that the fee importer reads (MySQL / MariaDB).
CREATE TABLE sysparm (
  sys_version VARCHAR(20) NOT NULL
);

CREATE TABLE provcd (
  Prov_Code CHAR(2) NOT NULL PRIMARY KEY,
  Prov_Name VARCHAR(50) NOT NULL
);

CREATE TABLE FEESCH (
  FSCH_CODE VARCHAR(10) NOT NULL PRIMARY KEY,
  FSCH_DESC VARCHAR(60)
);

-- Office settings; row ppst_id = 2 holds the clinic name (field01) and its province (field05).
CREATE TABLE ppset (
  ppst_id INT NOT NULL PRIMARY KEY,
  ppst_a51_field01 VARCHAR(51),
  ppst_a51_field05 VARCHAR(51)
);
