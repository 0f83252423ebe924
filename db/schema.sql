-- Schema of the TDS challan payment integration (PostgreSQL). Loaded at every start: it only creates
-- what is missing.

CREATE TABLE IF NOT EXISTS branch (
    id integer PRIMARY KEY,
    code varchar(10) NOT NULL,
    tds_account varchar(30) NOT NULL
);

-- Created from the month's deductions per major head and nature of payment; the number and date of
-- the posting's transaction are recorded later. rt_file_no is the RT file number of the OLTAS run
-- that last read the challan, oltas_sent whether that run finished.
CREATE TABLE IF NOT EXISTS challan (
    id serial PRIMARY KEY,
    major_head varchar(4) NOT NULL,
    nature_of_payment varchar(10) NOT NULL,
    challan_no varchar(30) NOT NULL DEFAULT '',
    challan_date date,
    bank_id integer,
    created_on date NOT NULL DEFAULT current_date,
    rt_file_no integer,
    oltas_sent boolean NOT NULL DEFAULT false
);

-- The TDS deducted at a branch in a month (1-12) of a financial year (2026 for 2026-27).
CREATE TABLE IF NOT EXISTS deduction (
    id serial PRIMARY KEY,
    branch_id integer NOT NULL REFERENCES branch (id),
    fin_year integer NOT NULL,
    month integer NOT NULL,
    form_type varchar(10) NOT NULL,
    nature_of_payment varchar(10) NOT NULL,
    major_head varchar(4) NOT NULL,
    amount numeric(15,2) NOT NULL,
    challan_id integer REFERENCES challan (id) ON DELETE SET NULL
);

CREATE TABLE IF NOT EXISTS oltas_status (
    month integer PRIMARY KEY,
    oltas_generated boolean NOT NULL,
    ttum_generated boolean NOT NULL,
    status_date date NOT NULL
);

-- One row: the last RT file number used.
CREATE TABLE IF NOT EXISTS rt_file (
    number integer NOT NULL
);
INSERT INTO rt_file (number) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM rt_file);

CREATE TABLE IF NOT EXISTS oltas_details (
    id serial PRIMARY KEY,
    details text NOT NULL,
    created_on timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS data_audit (
    id serial PRIMARY KEY,
    code varchar(20) NOT NULL,
    user_id integer NOT NULL,
    text text NOT NULL,
    branch_id integer NOT NULL,
    created_on timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS section_status (
    section integer NOT NULL,
    section_id integer NOT NULL,
    status integer NOT NULL,
    PRIMARY KEY (section, section_id)
);
