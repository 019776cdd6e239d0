-- Table of the local client-recognition database (ClientRecognize.mdb), made from RecognizeRecord
-- and the SQL of AccessDbHelper. Read by the OleDb stand-in (stubs/OleDb) when the database file is new.
CREATE TABLE RecognizeRecord (
    recognizeId TEXT,
    frontPath TEXT,
    backPath TEXT,
    recognizeResult TEXT,
    recognizeStatus TEXT,
    abnormalTrace TEXT,
    abnormalType TEXT,
    oriRecognizeResult TEXT
);
