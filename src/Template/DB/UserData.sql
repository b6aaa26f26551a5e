-- QuranApp: user database template (Template\DB\UserData.db, copied to DB\UserData.db on first start).
-- Build: sqlite3 UserData.db < UserData.sql
-- Holds the settings, the user's notes (Memories) and bookmarks, and the letter-weight sets.
-- Sets 1 and 2 are built in (the program never edits or deletes IDs 1 and 2):
--   1 = abjad values of the 28 letters, 2 = the 28 letters in alphabetical (hija'i) order weighted 1..28.
-- UTF-16 text, as in db.sql (String.Contains becomes CHARINDEX, which needs it for Arabic text).
PRAGMA encoding = 'UTF-16le';

CREATE TABLE TableSettings (
    ID                   int      NOT NULL PRIMARY KEY,
    Value                nvarchar
);

CREATE TABLE Memories (
    ID                   INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
    Sura_ID              int      NOT NULL,
    Ayah_ID              int      NOT NULL,
    Ayah_ID_TO           int      NOT NULL,
    Title                nvarchar NOT NULL DEFAULT '',
    Description          nvarchar NOT NULL DEFAULT '',
    Create_Date          datetime
);

CREATE TABLE BookMarks (
    ID                   INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
    Sura_ID              int      NOT NULL,
    Ayah_ID              int      NOT NULL,
    Ayah_ID_TO           int      NOT NULL,
    Title                nvarchar NOT NULL DEFAULT '',
    Create_Date          datetime
);

CREATE TABLE LetterWeights_Names (
    ID                   int      NOT NULL PRIMARY KEY,         -- given by the program (max + 1)
    Name                 nvarchar NOT NULL DEFAULT '',
    Division_Way_Type    int      NOT NULL DEFAULT 1,           -- 1 divide by 19, 2 by Division_Way_Value
    Division_Way_Value   int      NOT NULL DEFAULT 0,
    Calc_Weights_Type    int      NOT NULL DEFAULT 1            -- 1 stored word letters, 2 the selected text
);

CREATE TABLE LetterWeights_Values (
    Name_ID              int      NOT NULL,                     -- LetterWeights_Names.ID
    ID                   int      NOT NULL,                     -- 1..n inside one set
    Letter               nvarchar NOT NULL,
    Weight               int      NOT NULL DEFAULT 0,
    PRIMARY KEY (Name_ID, ID)
);

INSERT INTO TableSettings (ID, Value) VALUES
(1, '28'),    -- font size
(2, '1'),     -- font (FontsNames value)
(3, '1'),     -- reciter
(10, ''),     -- date of the last news seen
(11, ''),     -- date of the last video seen
(12, '1'),    -- chosen letter-weight set
(13, '1'),    -- show rasm differences
(14, '0');    -- check for updates at start

INSERT INTO LetterWeights_Names (ID, Name, Division_Way_Type, Division_Way_Value, Calc_Weights_Type) VALUES
(1, 'حساب الجمل', 1, 0, 1),
(2, 'الترتيب الهجائي', 1, 0, 1);

INSERT INTO LetterWeights_Values (Name_ID, ID, Letter, Weight) VALUES
(1, 1, 'ا', 1),
(1, 2, 'ب', 2),
(1, 3, 'ج', 3),
(1, 4, 'د', 4),
(1, 5, 'ه', 5),
(1, 6, 'و', 6),
(1, 7, 'ز', 7),
(1, 8, 'ح', 8),
(1, 9, 'ط', 9),
(1, 10, 'ي', 10),
(1, 11, 'ك', 20),
(1, 12, 'ل', 30),
(1, 13, 'م', 40),
(1, 14, 'ن', 50),
(1, 15, 'س', 60),
(1, 16, 'ع', 70),
(1, 17, 'ف', 80),
(1, 18, 'ص', 90),
(1, 19, 'ق', 100),
(1, 20, 'ر', 200),
(1, 21, 'ش', 300),
(1, 22, 'ت', 400),
(1, 23, 'ث', 500),
(1, 24, 'خ', 600),
(1, 25, 'ذ', 700),
(1, 26, 'ض', 800),
(1, 27, 'ظ', 900),
(1, 28, 'غ', 1000),
(2, 1, 'ا', 1),
(2, 2, 'ب', 2),
(2, 3, 'ت', 3),
(2, 4, 'ث', 4),
(2, 5, 'ج', 5),
(2, 6, 'ح', 6),
(2, 7, 'خ', 7),
(2, 8, 'د', 8),
(2, 9, 'ذ', 9),
(2, 10, 'ر', 10),
(2, 11, 'ز', 11),
(2, 12, 'س', 12),
(2, 13, 'ش', 13),
(2, 14, 'ص', 14),
(2, 15, 'ض', 15),
(2, 16, 'ط', 16),
(2, 17, 'ظ', 17),
(2, 18, 'ع', 18),
(2, 19, 'غ', 19),
(2, 20, 'ف', 20),
(2, 21, 'ق', 21),
(2, 22, 'ك', 22),
(2, 23, 'ل', 23),
(2, 24, 'م', 24),
(2, 25, 'ن', 25),
(2, 26, 'ه', 26),
(2, 27, 'و', 27),
(2, 28, 'ي', 28);
