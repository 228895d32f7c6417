-- The table that Connector reads and writes (SQL Server), its columns in the order Connector reads them.
CREATE TABLE scores (
    id INT IDENTITY(1,1) PRIMARY KEY,
    name VARCHAR(50) NOT NULL,
    value BIGINT NOT NULL
);
