-- Stand-in for the commerce platform's sample data: a few customers for the starting database.
INSERT INTO Customer (CustomerNumber, Email) VALUES ('SAMPLE1', 'sample1@example.com')
INSERT INTO Customer (CustomerNumber, Email) VALUES ('SAMPLE2', 'sample2@example.com')
INSERT INTO Customer (CustomerNumber, Email) VALUES ('SAMPLE3', 'sample3@example.com')
GO
