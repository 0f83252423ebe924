-- Example data for the README: two branches and a few TDS deductions of the current month, in the
-- financial year of web.config's FinYear (2026, that is 2026-27). Load it with
--   PGPASSWORD=tds psql -h 127.0.0.1 -U tds -d tds -f db/example.sql
INSERT INTO branch (id, code, tds_account) VALUES (1, '0045', '004510001'), (2, '0078', '007820002')
ON CONFLICT (id) DO NOTHING;

INSERT INTO deduction (branch_id, fin_year, month, form_type, nature_of_payment, major_head, amount)
SELECT branch_id, 2026, EXTRACT(MONTH FROM current_date)::int, form_type, nature_of_payment, major_head, amount
FROM (VALUES (1, '26Q', '94A', '0020', 1000.50), (1, '24Q', '92B', '0021', 300.25),
             (2, '26Q', '94A', '0020', 400.00), (2, '27Q', '195', '0021', 50.00))
     AS example (branch_id, form_type, nature_of_payment, major_head, amount);
