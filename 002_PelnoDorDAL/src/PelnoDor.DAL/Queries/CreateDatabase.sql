CREATE TABLE IF NOT EXISTS Constants (Key TEXT NOT NULL PRIMARY KEY, Value TEXT);
CREATE TABLE IF NOT EXISTS Company (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS JobDescriptions (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL, Description TEXT);
CREATE TABLE IF NOT EXISTS JobDescriptionCompany (ID INTEGER PRIMARY KEY AUTOINCREMENT, CompanyID INTEGER NOT NULL, JobDescriptionID INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS TaskPlaceDescriptions (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL, Module TEXT NOT NULL, UNIQUE (Name, Module));
INSERT OR IGNORE INTO Constants (Key, Value) VALUES
('LogoImageStr', 'pack://application:,,,/logo.png'),
('Header', ''),
('Footer', ''),
('RoaUseDistance', 'False'),
('CemImplicitPercentage', 'False'),
('CemAutoGraph', 'False'),
('CemUseDistance', 'False'),
('CemDoubleClickOnLimitToSelectFile', 'False'),
('DBUpdatedVersion', '0'),
('CemGraphWithoutZoom', 'False'),
('CemUseNew2023ELaw', 'False'),
('CemAverageFeature', 'False'),
('CemZonizationThresholdLevel', '0'),
('CemWarningThresholdHighlight', 'False'),
('UseZeroAreaColumns', '0');
