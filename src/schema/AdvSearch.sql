-- Empty AdvSearch.mdb: its tables AdvSearch and ID<n> are created at run time.
PRAGMA user_version = 1;
