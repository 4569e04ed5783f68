; Installer of Lab databases: Utilities.ExportDBforLab fills the placeholders into Tmp.iss,
; repeating the [Components] line and the Source line once per database.
[Setup]
AppName=|*DESCRIPTION*|
AppVersion=1.0
DefaultDirName={pf}\HERO
OutputBaseFilename={DBNAME}

[Types]
Name: "full"; Description: "Full"

[Components]
Name: "db|*INDEXComp*|"; Description: "|*NOMEDB*|"; Types: full

[Files]
Source: "|*SOURCE*|*"; DestDir: "{app}\LAB\SYSTEMS\"; Components: db|*INDEX*|; Flags: recursesubdirs createallsubdirs
