{"Data": [
	{"PID": "1", "Package_Name": "com.example.candycubes", "ApplicationLink": "market://details?id=com.example.candycubes", "Title": "Candy Cubes", "Message": "Tap groups of cubes to clear the board", "ImageUrl": "https://ads.example/images/candycubes.png"},
	{"PID": "2", "Package_Name": "com.example.wordsearch", "ApplicationLink": "market://details?id=com.example.wordsearch", "Title": "Word Search", "Message": "Find the hidden words", "ImageUrl": "https://ads.example/images/wordsearch.png"},
	{"PID": "3", "Package_Name": "com.example.sudoku", "ApplicationLink": "market://details?id=com.example.sudoku", "Title": "Sudoku Master Puzzles", "Message": "Classic number puzzles", "ImageUrl": "https://ads.example/images/sudoku.png"},
	{"PID": "4", "Package_Name": "com.example.chess", "ApplicationLink": "market://details?id=com.example.chess", "Title": "Chess", "Message": "Play chess on the go", "ImageUrl": "https://ads.example/images/chess.png"},
	{"PID": "5", "Package_Name": "com.example.marbles", "ApplicationLink": "market://details?id=com.example.marbles", "Title": "Marbles", "Message": "Match three marbles", "ImageUrl": "https://ads.example/images/marbles.png"}
]}
